/*
 * Background worker that waits for the test service to be registered, then runs the subscriber
 * channel test every ten minutes.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Workers
{
    /// <summary>
    /// 订阅者频道可用性测试经理程序
    /// 使用服务
    /// ISubscriberChannelTestService
    /// </summary>
    [MyClass("订阅者订阅通道测试程序:测试订阅通道是否处于可用状态", MyClassAttribute.ClassType.Worker)]
    public class SubscriberTestedHostWorker:BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var testService = ServicesContainer.GetService<ISubscriberChannelTestService>();
            // Waits asynchronously and polls every 100 ms until the test service is
            // registered.
            while (testService == null)
            {
                // Throws TaskCanceledException when the host stops during the wait, which ends
                // ExecuteAsync.
                await Task.Delay(100, stoppingToken);

                testService = ServicesContainer.GetService<ISubscriberChannelTestService>();
            }



            await Task.Run(async () =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    // Awaited, so a test run finishes before the next delay starts.
                    await testService.TestAllChannelsAsync();

                    // 600000 ms is ten minutes; no token is passed, so a stop is noticed only
                    // after the delay ends.
                    await Task.Delay(600000);
                }          
            });
        }

        public SubscriberTestedHostWorker()
        {

        }


    }
}
