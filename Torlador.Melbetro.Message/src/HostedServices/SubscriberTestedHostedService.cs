/*
 * Checks periodically that subscriber channels are usable: it waits until the test service is
 * registered, then tests all channels on a fixed cycle until the host stops.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.HostedServices
{
    [MyClassAttribute("订阅者订阅通道测试程序:测试订阅通道是否处于可用状态", MyClassAttribute.ClassType.HostedService)]
    internal class SubscriberTestedHostedService : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var testService = ServicesContainer.GetService<ISubscriberChannelTestService>();
            // Waits asynchronously until the test service is registered, so hosted-service startup
            // goes on meanwhile.
            while (testService == null)
            {
                // If the host stops during this wait, Task.Delay throws TaskCanceledException,
                // which ends ExecuteAsync.
                await Task.Delay(100, stoppingToken);
                testService = ServicesContainer.GetService<ISubscriberChannelTestService>();
            }

            // The loop runs on a pool thread and checks stoppingToken only before each test pass.
            await Task.Run(async () =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    await testService.TestAllChannelsAsync();
                    // Channels are tested every 600 seconds. This delay ignores stoppingToken.
                    await Task.Delay(600000);
                }
            });
        }
    }
}
