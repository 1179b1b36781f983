/*
 * Keeps WebSocket client channels connected and logged in, with one pass at start and then one
 * every five minutes from a timer. Each pass starts a separate task for each channel. An open
 * socket gets a login message, and any other socket is disconnected, reconnected and set
 * receiving. ExecuteAsync finishes after setting this up, and the timer and the started tasks keep
 * running on their own.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Message.Http;
using Torlador.Melbetro.Message.WebSocket;
using System;
using System.Reflection.Metadata;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
    /// WebSocket客户端管理程序
    /// 使用服务:
    /// IClientMessageSendChannelHubService
    /// </summary>
    [MyClass("WebSocket客户端管理程序，负责与服务端进行心跳通讯", MyClassAttribute.ClassType.Worker)]
    public class WebSocketClientHostedWorker : BackgroundService
    {
        public WebSocketClientHostedWorker()
        {

        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {



            // Fails at start with NullReferenceException when the hub service is not registered.
            var channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>() ?? throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UseWebSocketClientMessageChannel方法");

            Action _msgClientFn = () =>
            {

                var messageChannels = channelsHub.GetClientChannels<WebSocketClientMessageChannel>(ChannelProtocolType.WebSocket);

                for (int i = 0; i < messageChannels.Length; i++)
                {
                    // Each channel gets its own task, which is not awaited, so channels are
                    // handled in parallel and the pass returns at once.
                    var messageChannel = messageChannels[i];

                    //本地没有连接，则过滤
                    Task.Run(async () =>
                    {

                        var webSocketClient = messageChannel.ClientSocket;



                        // A socket that is open gets a login, and the reconnect below is
                        // skipped.
                        if (webSocketClient.State == System.Net.WebSockets.WebSocketState.Open)
                        {
                            await messageChannel.LoginAsync();
                            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff") + "-发送登录消息");
                            return;
                        }



                        try
                        {
                            // A socket that is not open is disconnected, connected again, and then starts
                            // receiving.
                            await webSocketClient.Disconnect(description =>
                            {
                                Console.WriteLine(description ?? "");
                            });

                            webSocketClient.Connect(msg =>
                            {
                                Console.WriteLine(msg ?? "");
                            });



                            // Awaited only inside this channel's task, so a long receive does not
                            // delay other channels.
                            await messageChannel.ReceiveAsync(true);
                        }
                        catch (Exception ex)
                        {
                            // A failed disconnect, connect or receive is printed and ends only
                            // this channel's task.
                            Console.WriteLine(ex.ToString());
                        }










                    });


                }
            };


            //间隔进行重新登录
            await Task.Run(() =>
            {

                // 300000 ms is five minutes; with AutoReset true the timer keeps firing, and each
                // Elapsed starts a new pass on a pool thread.
                Timer _aTimer = new Timer(300000);
                _aTimer.Elapsed += (source, e) =>
                {
                    //立即执行一次登录
                    _msgClientFn();
                };

                _aTimer.AutoReset = true;
                _aTimer.Enabled = true;




            });


            // The first pass runs right away instead of waiting five minutes for the timer.
            _msgClientFn();

        }



    }
}
