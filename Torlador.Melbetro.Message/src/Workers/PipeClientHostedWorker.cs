/*
 * Keeps named-pipe client channels connected and logged in, with one pass at start and then one
 * every five minutes from a timer. A pass connects each unconnected channel and calls its
 * ReceiveAsync; a channel that is already connected gets a login message instead. ExecuteAsync
 * returns soon after the first pass begins, and the timer drives the later passes.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Message.Http;
using Torlador.Melbetro.Message.Pipelines;
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
    /// PipeClient管理程序
    /// 使用服务:
    /// IClientMessageSendChannelHubService
    /// </summary>
    [MyClass("PipeClient客户端管理程序，负责与PipeServer服务端进行通讯", MyClassAttribute.ClassType.Worker)]
    public class PipeClientHostedWorker : BackgroundService
    {
        public PipeClientHostedWorker()
        {

        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {

           

            // Fails at start with NullReferenceException when the hub service is not registered.
            var channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>() ?? throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UsePipeClientMessageChannel方法");

            // A channel that is not connected is connected and receives; a connected channel
            // gets a login message.
            Action _msgClientFn = async () =>
            {
                var messageChannels = channelsHub.GetClientChannels<PipeClientMessageChannel>(ChannelProtocolType.Pipe);
                foreach (var messageChannel in messageChannels)
                {
                    //本地没有连接，则过滤
                    if (!messageChannel.ClientConnected)
                    {
                        // Awaited, so a channel whose ReceiveAsync has not returned holds back the
                        // channels after it in the same pass.
                        await Task.Run(async () =>
                        {

                            try
                            {
                                messageChannel.Connect(msg =>
                                {
                                    Console.WriteLine("客户端" + messageChannel.ChannelName + "：" + msg);
                                });


                                await messageChannel.ReceiveAsync(true);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }




                        });
                        // A channel connected in this pass gets no login until the next pass.
                        continue;
                    }

                    try
                    {
                        await messageChannel.LoginAsync();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                        // A failed login skips the success line below.
                        continue;
                    }
                    Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff") + "-发送登录消息");
                }

            };


            //间隔进行重新登录
            await Task.Run(() =>
            {
                // Started without waiting; with AutoReset true, Elapsed runs on a pool thread
                // every 300000 ms, so passes can overlap if one lasts longer than that.
                Task.Run(() => {
                    Timer _aTimer = new Timer(300000);
                    _aTimer.Elapsed += (source, e) =>
                    {
                        //立即执行一次登录
                        _msgClientFn();
                    };

                    _aTimer.AutoReset = true;
                    _aTimer.Enabled = true;

                });


                // The lambda is an Action, so this call returns at its first await and the rest of
                // the pass is not awaited.
                _msgClientFn();
            });
        }



    }
}
