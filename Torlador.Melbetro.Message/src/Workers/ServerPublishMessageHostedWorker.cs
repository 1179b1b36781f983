/*
 * Background worker that drains the publish queue in sequential passes and sleeps while the queue
 * is empty. It is woken early when a key is enqueued, which cancels the sleep token it got from
 * GetSleepCanncelToken, or when the host stops.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
     /// 消息发布后台程序
    /// 使用服务
    /// IPublishMessageForWorkerService
    /// </summary>
    [MyClass("消息发布后台程序:负责从缓存通道中获取待发布消息并将其发布；次策略是为了将并发执行的逻辑，改为顺序执行；避免消息并发量大，导致系统奔溃", MyClassAttribute.ClassType.Worker)]
    public class ServerPublishMessageHostedWorker:BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                //服务未启动前，其它操作是无意义的状态
                var publishService = ServicesContainer.GetService<IPublishMessageForWorkerService>();
                // Blocks a pool thread with Thread.Sleep, polling every 100 ms, and does not watch
                // the stop token while it waits.
                while (publishService == null)
                {
                    Thread.Sleep(100);
                    publishService = ServicesContainer.GetService<IPublishMessageForWorkerService>();
                }


                while (!stoppingToken.IsCancellationRequested)
                {
                    //查询通道中的消息key
                    if (publishService.IsEmpty)
                    {
                        try
                        {
                            // Sleeps up to 5 minutes; enqueuing a key or stopping the host cancels the
                            // wait, so the loop wakes and publishes or exits.
                            using (var sleepCts = CancellationTokenSource.CreateLinkedTokenSource(publishService.GetSleepCanncelToken(reset: true), stoppingToken))
                            {
                                // reset: true first swaps an already cancelled source for a new
                                // one, so the delay does not end at once; the linked source is
                                // disposed after each wait.
                                await Task.Delay(TimeSpan.FromMilliseconds(300000), sleepCts.Token);
                            }
                        }
                        catch (TaskCanceledException)
                        {

                        }
                    }
                    else
                    {
                        // A pass that throws does not end this loop; the next pass still runs.
                        try
                        {
                            // Awaited, so a new pass starts only after the previous one has
                            // finished.
                            await publishService.PublishAllAsync();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            });
        }

        public ServerPublishMessageHostedWorker()
        {

        }


    }

    
}
