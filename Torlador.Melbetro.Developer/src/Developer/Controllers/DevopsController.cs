using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Entities;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 开发运维接口：开发辅助模型的增删改查（模型的CURD与ModelPage特性指向本控制器，按dev_page_m的页面编号访问）
    /// </summary>
    [ControllerApiAccessLevel(ApiAccessLevel.Admin)]
    [ControllerRoute("dev", "开发运维")]
    public class DevopsController : BizController<RequestTerminal>
    {
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        protected override Task<RequestTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            return Task.FromResult(new RequestTerminal(null, GetClientInfo(), GetClientIp()));
        }
    }
}
