using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Server.Account
{
    /// <summary>
    /// The account adapter this program hands the Account plug-in (010): finds the requesting client app among the
    /// apps of the settings (by the request's clientId, header or cookie, or by its id), and passes the decoding of
    /// authorization codes and the drawing of captcha images on to the services of the program that do them.
    /// </summary>
    public class AccountAdapterService : BaseAccountAdapterService
    {
        private readonly ClientApp[] _apps;

        public AccountAdapterService(ClientApp[] apps)
        {
            _apps = apps ?? new ClientApp[0];
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public override Task<IRequestClientApp> GetClientAppAsync(HttpContext context)
        {
            return GetClientAppAsync(context.GetRequestClientId());
        }

        public override Task<IRequestClientApp> GetClientAppAsync(string unionAppId)
        {
            return Task.FromResult<IRequestClientApp>(string.IsNullOrEmpty(unionAppId) ? null : _apps.FirstOrDefault(p => p.AppId == unionAppId));
        }

        public override JsonObject DecryptAuthorizationCode(string code)
        {
            return ServicesContainer.GetService<IAuthorizationCodeService>(null)?.Decrypt(code);
        }

        public override byte[] GenerateImageCaptcha(string code, int width = 120, int height = 40, int fontSize = 24)
        {
            return ServicesContainer.GetService<IImageCaptchaService>(null)?.CreateValidateGraphic(code, width, height, fontSize);
        }

        /// <summary>
        /// This program keeps no business users of its own, so it makes no business session for an account.
        /// </summary>
        public override Task<ActionExecuteResult<IAccountSession>> CreateAccountSessionForBiz(IAccountAppAuth account, SessionType type)
        {
            return Task.FromResult(new ActionExecuteResult<IAccountSession>(false, "no business sessions in this program"));
        }
    }
}
