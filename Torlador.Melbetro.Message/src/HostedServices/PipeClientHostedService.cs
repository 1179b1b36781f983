/*
 * Drives every pipe client channel in the hub through connect, receive and login. Each pass takes
 * the Pipeline channels from the hub. A channel that is already connected is sent a login message.
 * One that is not connected is connected, with its status text written to the console, and then
 * set receiving with the queue enabled, inside an awaited Task.Run so channels are handled in
 * turn. After each pass it waits for the smallest heartbeat interval, so connected channels log in
 * again every cycle and unconnected ones are tried again.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message.Pipelines;

namespace Torlador.Melbetro.Message.HostedServices
{
    using Exception = System.Exception;
    /// <summary>
    /// 订阅者
    /// </summary>
    [MyClassAttribute("PipeClient客户端管理程序，负责与PipeServer服务端进行通讯", MyClassAttribute.ClassType.HostedService)]
    internal class PipeClientHostedService : BackgroundService
    {
        public PipeClientHostedService() { }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Without the hub, the service ends with an exception at start rather than looping.
            var channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
            if (channelsHub == null)
                throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UsePipeClientMessageChannel方法");

            while (!stoppingToken.IsCancellationRequested)
            {
                // The channel list is read again on each pass, so channels added to the hub later
                // are included.
                var messageChannels = channelsHub.GetClientChannels<PipeClientMessageChannel>(ChannelProtocolType.Pipeline);
                foreach (var messageChannel in messageChannels)
                {
                    //已连接服务端，则直接发送登录登录消息
                    if (messageChannel.ClientConnected)
                    {
                        // A login exception here is logged so the loop keeps running,
                        // like the guarded connect path.
                        try
                        {
                            await messageChannel.LoginAsync();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff")}【Error】PipeClientHostedWorker LoginAsync occured Exception:" + ex.ToString());
                        }
                        // continue skips the connect-and-receive block, which is only for channels
                        // not yet connected.
                        continue;
                    }
                    //没连接服务端，则由登录消息里面附带服务端连接：使用管道传输必须连接到服务器端
                    await Task.Run(async () =>
                   {
                       try
                       {
                           // The callback receives status text from the channel, and it is written
                           // prefixed with the channel name.
                           messageChannel.Connect((msg) =>
                           {
                               Console.WriteLine($"客户端{messageChannel.ChannelName}：{msg}");
                           });
                       }
                       catch (Exception ex)
                       {
                           Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff")}【Error】PipeClientHostedWorker Connect occured Exception:" + ex.ToString());
                       }

                       try
                       {
                           // Receiving starts even when the connect above threw; its own exception
                           // is logged separately.
                           await messageChannel.ReceiveAsync(true);
                       }
                       catch (Exception ex)
                       {

                           Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff")}【Error】PipeClientHostedWorker ReceiveAsync occured Exception:" + ex.ToString());
                       }
                   });
                }
                //使用最小的心跳间隔
                var timeout = 300;
                foreach (var item in messageChannels)
                {
                    // This follows the same rule as the HTTP client: only intervals from 60 to 299
                    // seconds count, so the wait lies between 60 and 300 seconds. With intervals
                    // of 120 and 30, the wait is 120 s.
                    if (item.HeartingInterval > 59 && item.HeartingInterval < timeout)
                        timeout = item.HeartingInterval;
                }
                await Task.Delay((timeout < 60 ? 60 : timeout) * 1000);
            }
        }
    }
}
