/*
 * Contracts for union app access. The adapter service checks an app's permission for a controller
 * action and loads apps and their settings asynchronously. The authorization shape holds IP and
 * controller lists, each paired with its own flag.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS
{
    public interface IUnionAppAdapterService : IService
    {
        /// <summary>
        /// 检查应用是否有权访问指定Api
        /// </summary>
        UserPermissionCheckResult CheckApiPermission(HttpContext context, ControllerActionDescriptor descriptor, IControllerSetting controllerSetting, IApiService api);

        Task<IUnionApp> GetUnionAppAsync(string unionAppId);

        Task<string> GetUnionAppSettingAsync(IUnionApp unionApp, string code);
    }

    public interface IUnionAppAuthorization
    {
        bool CheckIp { get; }
        bool CheckController { get; }

        string[] IpList { get; }

        string[] AuthControllers { get; }
    }
}
