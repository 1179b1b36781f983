/*
 * Runs a background loop until the stopping token is cancelled, fetching the WebSocket client
 * channels from the hub on each pass. For each channel it either logs in over an open socket or
 * disconnects, reconnects and starts receiving. It then sleeps for the shortest usable heartbeat
 * interval before the next pass.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message.WebSocket;
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
namespace Torlador.Melbetro.Message.HostedWorkers
{
    [MyClass("WebSocket客户端管理程序，负责与服务端进行心跳通讯", MyClassAttribute.ClassType.Class, MyClassAttribute.UsingMode.Public)]
    class WebSocketClientHostedWorker : BackgroundService
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public WebSocketClientHostedWorker()
        {

        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="stoppingToken"></param> 
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            IClientMessageSendChannelHubService? channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
            // A missing hub throws here, which ends ExecuteAsync before the loop starts.
            if (channelsHub is null) throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UseWebSocketClientMessageChannel方法");
            while (!stoppingToken.IsCancellationRequested)
            {

                WebSocketClientMessageChannel[] messageChannels = channelsHub.GetClientChannels<WebSocketClientMessageChannel>(ChannelProtocolType.WebSocket);
                foreach (WebSocketClientMessageChannel messageChannel in messageChannels)
                {
                    // Each Task.Run is awaited, so channels are handled one at a time, in the
                    // order the hub returns them.
                    await Task.Run(async () =>
                    {
                        WebSocketClient webSocketClient = messageChannel.ClientSocket;
                        // An open socket only gets LoginAsync on this pass; any other state leads
                        // to a full disconnect and reconnect.
                        if (webSocketClient.State == WebSocketState.Open)
                            await messageChannel.LoginAsync();
                        else
                        {
                            await webSocketClient.Disconnect(description => { });
                            webSocketClient.Connect(msg => { });
                            try
                            {
                                // Receive errors are caught and printed, so a failing channel does
                                // not end the loop.
                                await messageChannel.ReceiveAsync(true);
                            }
                            catch (Exception ioex)
                            {
                                Console.WriteLine("接收消息时发生异常：" + ioex.ToString());
                            }
                        }
                    });
                }
                int minLen = 300;
                foreach (WebSocketClientMessageChannel client in messageChannels)
                {
                    // Only intervals from 60 to 299 count. For example, intervals 30, 90 and 120
                    // give 90 seconds. If none qualify, the loop waits 300 seconds.
                    if (client.HeartingInterval > 59 && client.HeartingInterval < minLen) minLen = client.HeartingInterval;
                }
                // HeartingInterval is read as seconds and multiplied by 1000 to get the
                // millisecond delay.
                await Task.Delay((minLen < 60 ? 60 : minLen) * 1000);
            }
        }
    }
}
