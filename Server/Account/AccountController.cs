using System.Threading.Tasks;
using Torlador.Melbetro.Account.Controllers;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;

namespace Server.Account
{
    /// <summary>
    /// The account API (/Account/...) of this program: the Account plug-in's (010) BaseAccountController with the
    /// sending of captchas, which BaseAccountController leaves to the program.
    /// </summary>
    [ControllerRoute("账户服务API")]
    [ControllerApiAccessLevel(ApiAccessLevel.Public)]
    public class AccountController : BaseAccountController
    {
        /// <summary>
        /// Stands in for an SMS/e-mail gateway, which this machine has not: the captcha message goes to the
        /// program's console log, addressed to the channel (phone number or e-mail address).
        /// </summary>
        protected override Task SendCaptchaMessageAsync(IRequestClientApp unapp, CaptchaUsageType usageType, string code,
            string channel, ChannelType channelType, string fromIp, int duration)
        {
            System.Console.Out.WriteLog(LogLevel.Info, $"{channelType} {channel}: {unapp.AppName} {usageType} captcha {code}, valid {duration}s (request from {fromIp})");
            return Task.CompletedTask;
        }
    }
}
