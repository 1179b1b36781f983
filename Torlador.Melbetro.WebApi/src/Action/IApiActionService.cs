/*
 * Contract for reporting whether a service is WebSocket and, per controller setting, whether token
 * and app-authorization checks apply.
 */
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.Action
{
    /// <summary>
    /// ApiAction服务
    /// </summary>
    public interface IApiActionService : IApiService
    {
        bool IsWebSocket { get; }

        bool IsCheckToken(IControllerSetting controller);

        bool IsCheckAppAuthorization(IControllerSetting controller);
    }
}
