/*
 * A hosted background service whose execution finishes as soon as its queued delegate returns.
 */
using Microsoft.Extensions.Hosting;

namespace Torlador.Melbetro.Developer.HostedServices
{
    public class CacheConfigFileService : BackgroundService
    {

        public CacheConfigFileService() : base()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The delegate has no body and never reads stoppingToken, so the returned task
            // completes almost immediately.
            await Task.Run(() =>
            {
            });
        }
    }
}
