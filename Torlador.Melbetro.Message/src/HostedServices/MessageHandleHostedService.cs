/*
 * Runs the message handlers in a loop: each pass asks the handler factory to process every pending
 * message, and logs each result through the message log service when one is registered. When the
 * factory reports nothing pending, the loop sleeps for up to five minutes, until the factory's
 * sleep token wakes it.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.Message.HostedServices
{
    /// <summary>
    /// 消费者程序
    /// </summary>
    [MyClassAttribute("消息处理程序，运行在客户端或服务端,通常这些消息处理程序，会将收到消息推送到专业到处理队列，由专门到业务程序进行处理", MyClassAttribute.ClassType.HostedService)]
    internal class MessageHandleHostedService : BackgroundService
    {
        /// <summary>
        /// Injected by the host; it holds both the pending messages and the token that cuts the
        /// idle sleep short.
        /// </summary>
        private IMessageHandlersFactory _messageHandlersFactory;
        public MessageHandleHostedService(IMessageHandlersFactory messageHandlersFactory)
        {
            _messageHandlersFactory = messageHandlersFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Resolved once before the loop; if it is null, the handler callback runs but logs
            // nothing.
            var messageLogService = ServicesContainer.GetService<IMessageLogService>();
            while (!stoppingToken.IsCancellationRequested)
            {
                //触发消息消费事件
                await _messageHandlersFactory.HandleMessageAllAsync(async (_msg, rs) =>
                {
                    if (messageLogService != null)
                        await messageLogService.LogHandledResultAsync(null, _msg, rs);
                });

                if (_messageHandlersFactory.IsEmpty)
                {
                    try
                    {//--可以长时间休眠，因为不是使用轮询模式
                        // 300000 ms is five minutes; cancelling the factory token throws
                        // TaskCanceledException, which is caught below so the loop resumes at
                        // once.
                        await Task.Delay(300000, _messageHandlersFactory.GetSleepCanncelToken(true));
                    }
                    catch (TaskCanceledException) { }
                }
            }
        }
    }
}
