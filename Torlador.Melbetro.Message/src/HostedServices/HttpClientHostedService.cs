/*
 * Keeps every HTTP API client channel in the channel hub connected, logged in and set to receive.
 * Each pass fetches the HttpApi channels from the hub and sends each one a connect message. Only
 * if that connect did not throw does it run login and then ReceiveAsync(true), inside an awaited
 * Task.Run, so channels are processed one after another. After the pass it sleeps for the smallest
 * heartbeat interval among the channels and starts again, so every channel is connected and logged
 * in anew once per cycle.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message.Http;

namespace Torlador.Melbetro.Message.HostedServices
{
    using Exception = System.Exception;
    [MyClassAttribute("基于HttpApi通讯的消息客户程序", MyClassAttribute.ClassType.HostedService)]
    internal class HttpClientHostedService : BackgroundService
    {
        public HttpClientHostedService() { }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The hub is resolved once from the static container; if it is missing, the service
            // ends with an exception instead of looping.
            var channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
            if (channelsHub == null)
                throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UseWebSocketClientMessageChannel方法");
            while (!stoppingToken.IsCancellationRequested)
            {
                // The channel list is fetched again on every pass, so channels added to the hub
                // later are picked up on the next cycle.
                var messageChannels = channelsHub.GetClientChannels<HttpApiClientMessageChannel>(ChannelProtocolType.HttpApi);
                foreach (var messageChannel in messageChannels)
                {
                    bool err = false;
                    try
                    {
                        // the login waits for the connect, which records the channel on the server; connect failures
                        // are logged from its result
                        await messageChannel.Connect();
                    }
                    catch (Exception ex)
                    {
                        // The flag is shared with the lambda below; a connect exception skips
                        // login and receive for this channel only, and the loop moves on to the
                        // next one.
                        err = true;
                        Console.WriteLine("HttpClientHostedWorker Connect occured Exception:" + ex.ToString());
                    }

                    //登录完成，则接收消息
                    if (!err)
                        await Task.Run(async () =>
                        {
                            try
                            {
                                await messageChannel.LoginAsync();
                            }
                            catch (Exception ex)
                            {
                                err = true;
                                Console.WriteLine("HttpClientHostedWorker LoginAsync occured Exception:" + ex.ToString());
                            }

                            //登录不成功，则不启用接收消息：当然不这样做也可以，看需求分析
                            if (err)
                                return;
                            try
                            {
                                // Passing true makes OnReceivedAsync queue the messages this
                                // channel receives rather than handle them at once.
                                await messageChannel.ReceiveAsync(true);
                            }
                            catch (Exception ex)
                            {
                                err = true;
                                Console.WriteLine("HttpClientHostedWorker ReceiveAsync occured Exception:" + Environment.NewLine + ex.ToString());
                            }
                        });
                }
                //使用最小的心跳间隔
                var timeout = 300;
                foreach (var item in messageChannels)
                {
                    // Only intervals from 60 to 299 seconds lower the wait. With channels at 90
                    // and 45, the 45 is ignored and 90 wins, giving a 90000 ms delay; with no
                    // qualifying channel the wait stays 300 s.
                    if (item.HeartingInterval > 59 && item.HeartingInterval < timeout)
                        timeout = item.HeartingInterval;
                }
                // The timeout is always between 60 and 300 seconds by this point, and is converted
                // to milliseconds here.
                await Task.Delay((timeout < 60 ? 60 : timeout) * 1000);
            }
        }
    }
}
