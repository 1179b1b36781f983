/*
 * Keeps every HttpApi client channel held by the client channel hub connected, logged in and
 * receiving, then pauses for a heartbeat-based interval before the next pass. Each pass asks the
 * hub for the channel list again, so a channel added later is picked up on a later pass. For each
 * channel the steps run in order: Connect, then LoginAsync, then ReceiveAsync. When a step throws,
 * the error is written to the console and that channel's remaining steps are skipped.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message.Http;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.HostedWorkers
{
    /// <summary>
    /// HttpClientHostedWorker:客户端处理程序，用于向服务端发起链接，接受服务端通知信息
    /// </summary>
    [MyClass("基于HttpApi通讯的消息客户程序", MyClassAttribute.ClassType.Component)]
    internal class HttpClientHostedWorker : Microsoft.Extensions.Hosting.BackgroundService
    {

        protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            // The hub is resolved once from the static container. If it is missing, the worker
            // ends with an exception instead of looping.
            IClientMessageSendChannelHubService channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
            if (channelsHub == null)
            {
                throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UseWebSocketClientMessageChannel方法");
            }
            // Cancellation is checked only here, once per pass. The pause at the end of a pass is
            // not given stoppingToken, so a stop request waits for that pause to run out.
            while (!stoppingToken.IsCancellationRequested)
            {
                var messageChannels = channelsHub.GetClientChannels<HttpApiClientMessageChannel>(ChannelProtocolType.HttpApi);
                foreach (var messageChannel in messageChannels)
                {
                    // err is shared with the lambda below. It is still false when the lambda
                    // starts, because a Connect failure leaves through continue before the lambda
                    // is reached.
                    bool err = false;
                    try
                    {
                        //连接服务端HttpApi服务
                        messageChannel.Connect();
                    }
                    catch (Exception ex)
                    {
                        err = true;
                        Console.WriteLine("HttpClientHostedWorker Connect occured Exception:" + ex.ToString());
                    }
                    if (err)
                    {
                        continue;
                    }

                    //异步执行
                    await Task.Run(async () =>
                    {
                        // The Task.Run is awaited, so this channel's login and receive finish
                        // before the foreach moves on. Until ReceiveAsync(true) returns, later
                        // channels in the list wait.
                        try
                        {
                            //登录
                            await messageChannel.LoginAsync();
                        }
                        catch (Exception ex)
                        {
                            err = true;
                            Console.WriteLine("HttpClientHostedWorker LoginAsync occured Exception:" + ex.ToString());
                        }
                        // After a failed login there is no session, so receiving is not attempted.
                        if (err)
                        {
                            return;
                        }
                        try
                        {
                            //开始接收消息
                            await messageChannel.ReceiveAsync(true);
                        }
                        catch (Exception ex)
                        {
                            err = true;
                            Console.WriteLine("HttpClientHostedWorker ReceiveAsync occured Exception:" + Environment.NewLine + ex.ToString());
                        }
                    });
                }

                //等待心跳计时
                int waitInterval = 300;
                // The pause is the smallest HeartingInterval between 60 and 299 seconds, or 300
                // seconds when no channel falls in that range. For example, with intervals of 120,
                // 90 and 30 seconds, the 30 is ignored and the worker waits 90 seconds.
                foreach (var item in messageChannels)
                {
                    if (item.HeartingInterval > 59 && item.HeartingInterval < waitInterval)
                    {
                        waitInterval = item.HeartingInterval;
                    }
                }
                //等待心跳计时,最低为60秒
                await Task.Delay(((waitInterval < 60 ? 60 : waitInterval) * 1000));
            }
        }
    }
}
