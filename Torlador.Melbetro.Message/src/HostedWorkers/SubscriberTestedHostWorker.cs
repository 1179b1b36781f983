/*
 * Tests every subscriber channel through ISubscriberChannelTestService at a fixed period. Once
 * that service is registered, the worker calls TestAllChannelsAsync, pauses ten minutes and
 * repeats until stop is requested.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.HostedWorkers
{

    /// <summary>
    /// 订阅者订阅状态监控服务
    /// </summary>
    [MyClass("订阅者订阅通道测试程序:测试订阅通道是否处于可用状态", MyClassAttribute.ClassType.Component)]
    internal class SubscriberTestedHostWorker : Microsoft.Extensions.Hosting.BackgroundService
    {
        protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            ISubscriberChannelTestService testService = ServicesContainer.GetService<ISubscriberChannelTestService>();

            while (testService == null)
            {
                // This wait observes stoppingToken. A stop before the service is registered
                // therefore ends the worker with a TaskCanceledException.
                await Task.Delay(100, stoppingToken);
                testService = ServicesContainer.GetService<ISubscriberChannelTestService>();
            }

            await Task.Run(async () => {

                while (!stoppingToken.IsCancellationRequested)
                {
                    await testService.TestAllChannelsAsync();
                    // The ten-minute pause is not tied to stoppingToken, so a stop is noticed only
                    // after the pause.
                    await Task.Delay(1000 * 60 * 10);
                }
            });
        }
    }
}
