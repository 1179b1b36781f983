/*
 * Drains the message handler factory's queue in a loop. Each handled message and its result go to
 * IMessageLogService when that service is registered. When the factory reports it is empty, the
 * worker sleeps for up to five minutes; the sleep ends early when the token from
 * GetSleepCanncelToken is cancelled.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.HostedWorkers
{
    /// <summary>
    /// 消息处理服务
    /// 处理RegisterServices的队列
    /// </summary>
    [MyClass("消息处理程序，运行在客户端或服务端,通常这些消息处理程序，会将收到消息推送到专业到处理队列，由专门到业务程序进行处理", MyClassAttribute.ClassType.Component)]
    internal class MessageHandleHostedWorker : Microsoft.Extensions.Hosting.BackgroundService
    {
        protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            IMessageHandlersFactory msgHandlerFactory = ServicesContainer.GetService<IMessageHandlersFactory>();
            IMessageLogService messageLogService = ServicesContainer.GetService<IMessageLogService>();

            while (!stoppingToken.IsCancellationRequested)
            {
                await msgHandlerFactory.HandleMessageAllAsync(async (_msg, rs) => {
                    // The log service is optional. Without it, handled results are simply not
                    // recorded.
                    if (messageLogService != null)
                    {
                        await messageLogService.LogHandledResultAsync(_msg, rs);
                    }
                });

                if (msgHandlerFactory.IsEmpty)
                {
                    try
                    {
                        // A cancelled sleep is caught and ignored, so an early wake-up just starts
                        // the next drain. stoppingToken takes no part in this wait.
                        await Task.Delay(1000 * 60 * 5, msgHandlerFactory.GetSleepCanncelToken());
                    }
                    catch (TaskCanceledException)
                    {

                    }
                }
            }
        }
    }
}
