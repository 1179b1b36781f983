using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Message.Pipelines;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.HostedWorkers
{
    /// <summary>
    /// 客户端处理程序：用于监听Pipe通道的信息，并进行处理
    /// </summary>
    [MyClass("PipeClient客户端管理程序，负责与PipeServer服务端进行通讯", MyClassAttribute.ClassType.Component)]
    internal class PipeClientHostedWorker : Microsoft.Extensions.Hosting.BackgroundService
    {
        protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            IClientMessageSendChannelHubService channelsHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
            if(channelsHub == null)
            {
                throw new NullReferenceException("服务IClientMessageSendChannelHubService未注册,需要在项目启动时，调用app.UsePipeClientMessageChannel方法");
            }
            while (!stoppingToken.IsCancellationRequested)
            {
                var messageChannels = channelsHub.GetClientChannels<PipeClientMessageChannel>(ChannelProtocolType.Pipe);
                foreach (var messageChannel in messageChannels)
                {
                    if(messageChannel.ClientConnected)
                    {
                        try
                        {
                            await messageChannel.LoginAsync();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff") + "【Error】PipeClientHostedWorker LoginAsync occured Exception:" + ex.ToString());
                        }
                        continue;
                    }
                    //异步执行
                    await Task.Run(async () =>
                    {
                        try
                        {
                            //连接服务端PipeServer
                            messageChannel.Connect((msg) => { Console.WriteLine("客户端" + messageChannel.ChannelName + "：" + msg); });
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff") + "【Error】PipeClientHostedWorker Connect occured Exception:" + ex.ToString());
                        }
                        try
                        {
                            //开始接收消息
                            await messageChannel.ReceiveAsync(true);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff") + "【Error】PipeClientHostedWorker ReceiveAsync occured Exception:" + ex.ToString());
                        }
                    });
                }
                //等待心跳计时
                int waitInterval = 300;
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
