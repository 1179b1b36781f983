/*
 * Core of the admin controller. It reads its database session from the global configuration on
 * every access. It builds the request terminal from the caller's client info and IP the first time
 * the base controller asks for it, then reuses that object for the controller's lifetime.
 */
using Microsoft.AspNetCore.Mvc;

namespace Torlador.Melbetro.ClientLogger.Controllers
{
    /// <summary>
    /// 控制台相关操作
    /// </summary>
    public partial class AdminController : Torlador.Melbetro.WebApi.BaseController
    {
        /// <summary>
        /// 当前终端（用户及应用程序）信息
        /// </summary>
        protected Torlador.Melbetro.ClientLogger.Entities.RequestTerminal Terminal
        {
            get; private set;
        }
        /// <summary>
        /// 数据库会话
        /// </summary>
        protected override Torlador.Melbetro.Core.IDBSession DbSession
        {
            // The session is not cached: each read calls Config.GetConfig() and returns its
            // DbSession.
            get { return Torlador.Melbetro.Containers.Config.GetConfig().DbSession; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public AdminController()
        {

        }

        #region Init
        /// <summary>
        /// 初始化终端
        /// </summary>
        /// <param name="apiService"></param>
        /// <param name="checkToken"></param>
        /// <param name="checkAuthorization"></param>
        /// <returns></returns>
        protected override Torlador.Melbetro.WebApi.Core.IRequestTerminal InitialTerminal(Torlador.Melbetro.WebApi.Action.IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // The terminal is created once per controller instance, and later calls return the
            // same Terminal object.
            if (Terminal == null)
            {
                Terminal = new Torlador.Melbetro.ClientLogger.Entities.RequestTerminal(GetClientInfo(), GetClientIp());
            }
            return Terminal;
        }
        #endregion
    }
}
