/*
 * Serves the admin-only account management API, reading its database session from shared
 * configuration. It also builds the request terminal from the client info and language when none
 * has been set yet.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Account.Entities;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Account.Controllers
{
    /// <summary>
    /// 账户管理API
    /// </summary>
    [ControllerRoute("account", "账户管理API")]
    [ControllerApiAccessLevel(ApiAccessLevel.Admin)]
    public class AdminController : BizController<RequestTerminal>
    {
        /// <summary>
        /// Read from the configuration on every access rather than kept in the controller.
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        protected override async Task<RequestTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // Built only once; later calls return the same terminal.
            if (Terminal == null)
            {
                var clientInfo = GetClientInfo();
                var lang = await GetLangAsync();
                Terminal = new RequestTerminal(null, clientInfo, lang);
            }

            // The terminal is wrapped in an already completed task.
            return await Task.FromResult(Terminal);
        }

    }
}
