/*
 * Publishes queued outgoing server messages from one background loop, so publishing runs one call
 * at a time rather than concurrently. It first waits until IServerPublishMessageService is
 * registered. It then alternates between PublishAllFromQueueAsync, while the service reports
 * pending messages, and an idle wait, while the service reports IsEmpty.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.HostedWorkers
{
    /// <summary>
    /// 消息发布服务
    /// 说明：异步发布messageChannels，逐条发布messageChannels
    /// </summary>
    [MyClass("消息发布后台程序:负责从缓存通道中获取待发布消息并将其发布；次策略是为了将并发执行的逻辑，改为顺序执行；避免消息并发量大，导致系统奔溃", MyClassAttribute.ClassType.Component)]
    internal class ServerPublishMessageHostedWorker : Microsoft.Extensions.Hosting.BackgroundService
    {
        protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            await Task.Run(async () => {

                IServerPublishMessageService serverPublishMessageService = ServicesContainer.GetService<IServerPublishMessageService>();
                // Checks every 100 ms, with a blocking sleep on the Task.Run thread, until the
                // service appears. This wait does not observe stoppingToken.
                while (serverPublishMessageService == null)
                {
                    System.Threading.Thread.Sleep(100);
                    serverPublishMessageService = ServicesContainer.GetService<IServerPublishMessageService>();
                }

                while (!stoppingToken.IsCancellationRequested)
                {
                    if (serverPublishMessageService.IsEmpty)
                    {
                        try
                        {
                            // The idle wait lasts up to five minutes. It ends as soon as either
                            // the service's sleep token or stoppingToken is cancelled. The linked
                            // source is disposed after each wait.
                            using (var sleepCts = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(serverPublishMessageService.GetSleepCanncelToken(), stoppingToken))
                            {
                                await Task.Delay(1000 * 60 * 5, sleepCts.Token);
                            }
                        }
                        catch (TaskCanceledException)
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            // A publishing exception is logged and the loop continues. The next
                            // pass checks IsEmpty again and publishes whatever the service still
                            // reports.
                            await serverPublishMessageService.PublishAllFromQueueAsync();
                        }
                        catch (System.Exception ex)
                        {
                            Console.WriteLine("ServerPublishMessageHostedWorker occured Exception:" + ex.ToString());
                        }
                    }
                }
            });
        }
    }
}
