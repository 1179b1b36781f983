/*
 * Publishes queued server messages from a single loop, so publishing runs in sequence rather than
 * concurrently. It waits until the publish service is registered, then alternates between draining
 * the queue while it has messages and sleeping while it is empty.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.Message.HostedServices
{
    /// <summary>
    /// 生产者程序：服务端
    /// </summary>
    [MyClassAttribute("消息发布后台程序:负责从缓存通道中获取待发布消息并将其发布；次策略是为了将并发执行的逻辑，改为顺序执行；避免消息并发量大，导致系统奔溃", MyClassAttribute.ClassType.HostedService)]
    internal class ServerPublishMessageHostedService : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Task.Run moves the loop, including the blocking Thread.Sleep below, onto the thread
            // pool, so ExecuteAsync returns an incomplete task right away instead of blocking the
            // host's startup.
            await Task.Run(async () =>
            {
                var publishService = ServicesContainer.GetService<IServerPublishMessageService>();
                // Polls every 100 ms until the service can be resolved from the static container,
                // so this hosted service can start before that service is registered.
                while (publishService == null)
                {
                    Thread.Sleep(100);
                    publishService = ServicesContainer.GetService<IServerPublishMessageService>();
                }

                while (!stoppingToken.IsCancellationRequested)
                {
                    if (publishService.IsEmpty)
                    {
                        try
                        {//--可以长时间休眠，因为不是使用轮询模式
                            // It wakes early when new messages cancel the sleep token or the host
                            // stops, and after at most 300 seconds otherwise.
                            using (var sleepCts = CancellationTokenSource.CreateLinkedTokenSource(publishService.GetSleepCanncelToken(true), stoppingToken))
                            {
                                await Task.Delay(300000, sleepCts.Token);
                            }
                        }
                        catch (TaskCanceledException) { }
                    }
                    else
                    {
                        // It drains the whole queue before checking IsEmpty again; a pass that
                        // throws does not end this loop.
                        try
                        {
                            await publishService.PublishAllFromQueueAsync();
                        }
                        catch (System.Exception ex)
                        {
                            // The exception is written to the console, and the loop goes back to
                            // the IsEmpty check.
                            Console.WriteLine("ServerPublishMessageHostedService occured Exception:" + ex.ToString());
                        }
                    }
                }
            });
        }
    }
}
