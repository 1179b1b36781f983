/*
 * Background worker for the message handler factory: it handles all pending messages while any
 * exist, and otherwise sleeps.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
    /// 消息处理程序
    /// 使用服务:
    /// IMessageHandlersFactory
    /// </summary>
    [MyClass("消息处理程序，运行在客户端或服务端,通常这些消息处理程序，会将收到消息推送到专业到处理队列，由专门到业务程序进行处理", MyClassAttribute.ClassType.Worker)]
    public class MessageHandleHostedWorker : BackgroundService
    {
        public MessageHandleHostedWorker()
        {

        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            //消息处理程序工厂:通常为每个消息类型配置一个处理程序
            var messageHandlers = ServicesContainer.GetService<IMessageHandlersFactory>();

            await Task.Run(async () =>
            {
                // The stop token is not passed to the delay, so stopping can wait for a sleep to
                // end.
                while (!stoppingToken.IsCancellationRequested)
                {

                    //查询通道中的消息类型，以便分配给特定的消息处理程序
                    if (messageHandlers.IsEmpty)
                    {
                        try
                        {
                            // Sleeps up to five minutes; cancelling the factory's sleep token ends
                            // the wait early, and the TaskCanceledException is caught so the loop
                            // checks again.
                            await Task.Delay(TimeSpan.FromMilliseconds(300000), messageHandlers.GetSleepCanncelToken(reset: true));
                        }
                        catch (TaskCanceledException)
                        {

                        }
                    }
                    else
                    {
                        // Awaited, so handling passes never overlap.
                        await messageHandlers.HandleMessageAllAsync();
                    }
                }
            });
        }
    }
}
