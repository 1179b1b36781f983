/*
 * Background worker that, every five minutes, connects each HttpApi client channel from the hub,
 * sends its login and calls its ReceiveAsync.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Message.Http;
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
    /// Http客户端管理程序
    /// 使用服务:
    /// IClientMessageSendChannelHubService
    /// </summary>
    [MyClass("基于HttpApi通讯的消息客户程序", MyClassAttribute.ClassType.Worker)]
    public class HttpClientHostedWorker : BackgroundService
    {

        public HttpClientHostedWorker()
        {

        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Fails at start with NullReferenceException when the hub service is not registered.
            var channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>() ?? throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UseWebSocketClientMessageChannel方法");

            while (!stoppingToken.IsCancellationRequested)
            {



                var messageChannels = channelsHub.GetClientChannels<HttpApiClientMessageChannel>(ChannelProtocolType.HttpApi);


                foreach (var messageChannel in messageChannels)
                {
                    messageChannel.Connect();


                    // Awaited, so each channel's login and receive must return before the next
                    // channel and the next pass begin.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            await messageChannel.LoginAsync();


                            await messageChannel.ReceiveAsync(true);
                        }
                        catch (Exception ex)
                        {
                            // Login or receive failures are printed, and the loop moves on to the
                            // next channel.
                            Console.WriteLine(ex.ToString());
                        }




                    });
                }


                // 300000 ms is five minutes; the delay takes no token, so a stop is seen only
                // after it ends.
                await Task.Delay(TimeSpan.FromMilliseconds(300000));
            }

        }



    }
}
