/*
 * Looks up system users by key through the shared base service.
 */
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;


namespace Torlador.Melbetro.Admin.Services
{
    internal partial class SystemUserService : BizBaseService, ISystemUserService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Share;

        /// <summary>
        /// Each access reads the session from the current Config.
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        public SystemUserService() : base(false)
        {

        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        public ISysUser GetSysUser(string key)
        {
            // Returns the SysUser stored under key.
            return base.GetObject<SysUser>(key);
        }
    }
}
