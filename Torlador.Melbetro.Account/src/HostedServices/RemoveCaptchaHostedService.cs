/*
 * Runs two background loops: one clears expired captchas every thirty minutes, the other removes
 * expired request and response key pairs and then sleeps until the next local midnight.
 */
using Microsoft.Extensions.Hosting;

namespace Torlador.Melbetro.Account.HostedServices
{
    /// <summary>
    /// 清除过期验证码，后台服务
    /// </summary>
    public class RemoveCaptchaHostedService : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var acountService = Containers.ServicesContainer.GetService<Core.IAccountService>();
            while (!stoppingToken.IsCancellationRequested)
            {
                acountService.ClearExpiredCaptchas();

                // 30 × 60 × 1000 ms = 1,800,000 ms; cancelling the token ends the delay early, the
                // exception is swallowed and the loop condition then exits.
                var span = 30 * 60 * 1000;

                try
                {
                    await Task.Delay(span, stoppingToken);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// 清除过期密钥对，后台服务
    /// </summary>
    public class RemoveEncryptConfigHostedService : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var keyPairService = Containers.ServicesContainer.GetService<Core.IClientKeyPairService>();
            while (!stoppingToken.IsCancellationRequested)
            {
                keyPairService.RemoveExpiredObjects(Core.RsaUsageType.ForRequest);
                keyPairService.RemoveExpiredObjects(Core.RsaUsageType.ForResponse);


                var tomorrow = DateTime.Now.AddDays(1);
                // Time left until local midnight, e.g. 1 hour 30 minutes when run at 22:30, so the
                // cleanup repeats daily at midnight.
                var span = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day) - DateTime.Now;

                try
                {
                    await Task.Delay(span, stoppingToken);
                }
                catch { }
            }
        }
    }
}
