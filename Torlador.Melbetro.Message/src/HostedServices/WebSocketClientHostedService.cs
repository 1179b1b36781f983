/*
 * Keeps the client's WebSocket channels alive in a loop until the host stops. Each pass calls
 * LoginAsync on open channels; for any other channel it disconnects, reconnects, waits out the
 * connecting state and then receives on it. After all channels it sleeps for the shortest usable
 * heartbeat interval, and because channels are handled one at a time, a long receive delays the
 * rest of the pass.
 */
namespace Torlador.Melbetro.Message.HostedServices;

using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message.WebSocket;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// WebSocket客户端管理程序，负责与服务端进行心跳通讯
/// </summary>
[MyClass("WebSocket客户端管理程序，负责与服务端进行心跳通讯", type: ClassType.Service, mode: UsingMode.Singleton)]
internal class WebSocketClientHostedService : BackgroundService
{
    /// <summary>
    /// 构造
    /// </summary>
    public WebSocketClientHostedService()
    {
    }


    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The hub must be registered at startup; without it the service fails at once with the
        // error text given.
        var channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();

        if (channelsHub == null)
        {
            throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UseWebSocketClientMessageChannel方法");
        }

        while (!stoppingToken.IsCancellationRequested)
        {
            // The channel list is fetched fresh on each pass, so channels added later are picked
            // up in the next cycle.
            var messageChannels = channelsHub.GetClientChannels<WebSocketClientMessageChannel>(ChannelProtocolType.WebSocket);

            //启动接收消息线程
            foreach (var messageChannel in messageChannels)
            {
                // Awaiting each Task.Run keeps the channels in sequence rather than in parallel.
                await Task.Run(async () =>
                 {
                     //通道状态正常
                     if (messageChannel.State == System.Net.WebSockets.WebSocketState.Open)
                     {
                         await messageChannel.LoginAsync();
                     }
                     //通道状态非正常
                     else
                     {
                         //先断开
                         await messageChannel.Disconnect((string description) =>
                         {
                         });

                         //再重新连接
                         messageChannel.Connect((string msg) =>
                         {
                         });

                         // Connect returns at its first await: wait while the socket is still
                         // connecting, so that an opened connection starts receiving here.
                         while (messageChannel.State == System.Net.WebSockets.WebSocketState.Connecting)
                         {
                             // Polls every 100 ms, and the pass does not move on while the channel
                             // stays in Connecting.
                             await Task.Delay(100);
                         }
                         // If the channel ends up closed or aborted instead, no receive starts,
                         // and the next pass takes the disconnect and reconnect branch again.
                         if (messageChannel.State == System.Net.WebSockets.WebSocketState.Open)
                         {
                             try
                             {
                                 //必须以await方式调用接收方法
                                 await messageChannel.ReceiveAsync(true);
                             }
                             catch (Exception ex)
                             {
                                 //客户端接受服务端消息出错
                                 Console.WriteLine($"接收消息时发生异常：{ex.ToString()}");
                             }
                         }
                     }
                 });
            }

            //计算最小值
            int heartingInterval = 300;
            foreach (var channel in messageChannels)
            {
                // Only intervals from 60 to 299 seconds count. For example, intervals of 30, 90
                // and 120 give 90, and with no channels, or none in range, the wait stays 300
                // seconds.
                if (channel.HeartingInterval > 59 && channel.HeartingInterval < heartingInterval)
                    heartingInterval = channel.HeartingInterval;
            }
            heartingInterval = heartingInterval < 60 ? 60 : heartingInterval;

            // The interval is in seconds, so 90 becomes a 90000 ms delay, and stopping is checked
            // only when the loop returns to its condition.
            await Task.Delay(heartingInterval * 1000);
        }
    }
}
