using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;
using System.Collections.Generic;
using System.Linq;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// Base for development API configuration. Subclasses supply the per-app authorization strings
    /// and sessions; construction passes false to the base to turn off the heartbeat.
    /// </summary>
    public abstract class BaseDevelopmentConfigureService : BaseService,IDevelopmentConfigureService
    {
        #region Properties
        public override ServiceLifeScope LifeScope
        {
            get { return ServiceLifeScope.Transient; }
        }

        /// <summary>
        /// These token fields are only declared here; GetHeaders reads none of them.
        /// </summary>
        private string _adminToken = "";
        private string _merchUserToken = "";
        private string _memberToken = "";
        #endregion

        #region Lifetime
        public BaseDevelopmentConfigureService() : base(false)
        {//重写禁止心跳
        }
        #endregion

        #region Methods
        /// <summary>
        /// Always returns an empty array, whatever the controller or action; the abstract getters
        /// are not consulted here.
        /// </summary>
        public KeyValuePair<string, string>[] GetHeaders(IControllerSetting controller, IApiActionService apiService)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

            return result.ToArray();
        }
        #endregion

        #region Methods - Abstract
        /// <summary>
        /// the headers for access admin app.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetAdminAppAuthorization();

        /// <summary>
        /// the headers for access merchant app.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetMerchantAppAuthorization();

        /// <summary>
        /// the headers for access member app.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetMemberAppAuthorization();

        /// <summary>
        /// the headers for access openApi app.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetOpenApiClientAppAuthorization();

        /// <summary>
        /// the headers for need login validate session
        /// </summary>
        /// <returns></returns>
        protected abstract ISessionData GetAdminUserSession();

        /// <summary>
        /// the headers for need login validate session
        /// </summary>
        /// <returns></returns>
        protected abstract ISessionData GetMerchUserSession();

        /// <summary>
        /// the headers for need login validate session
        /// </summary>
        /// <returns></returns>
        protected abstract ISessionData GetMemberUserSession();

        /// <summary>
        /// Defaults to overwrite mode; subclasses override this to change it.
        /// </summary>
        public virtual bool IsOverwriteMode()
        {
            return true;
        }
        #endregion
    }
}
