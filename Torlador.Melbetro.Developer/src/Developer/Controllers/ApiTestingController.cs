/*
 * Declares an admin-only controller under the "testing"/"api" route that has no actions of its
 * own. It gives the base controller the database session from the global config and a request
 * terminal built from the caller's client info and IP.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Entities;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 接口服务器属性测试接口
    /// </summary>
    [ControllerRoute("testing", "api", ApiAccessLevel.Admin)]
    public class ApiTestingController : BaseController
    {
        /// <summary>
        /// Db session
        /// </summary>
        protected override IDBSession DbSession
        {
            get { return Config.GetConfig().DbSession; }
        }
        
        /// <summary>
        /// Gets the terminal.
        /// </summary>
        /// <value>The terminal.</value>
        protected RequestTerminal Terminal { get; private set; }

        /// <summary>
        /// Initials the terminal asynchronous.
        /// </summary>
        /// <param name="apiService">API service.</param>
        /// <returns>Task&lt;IRequestTerminal&gt;.</returns>
        protected override async Task<IRequestTerminal> InitialTerminalAsync(IApiService apiService)
        {
            // Only the first call builds the terminal on a thread-pool task. Later calls on the
            // same controller instance return the stored one.
            if (Terminal == null)
                await Task.Run(() =>
                {
                    Terminal = new RequestTerminal(null, GetClientInfo(), GetClientIp());
                });

            return Terminal;
        }
    }
}
