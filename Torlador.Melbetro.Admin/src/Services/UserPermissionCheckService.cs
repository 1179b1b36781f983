using Microsoft.AspNetCore.Http;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Security;

using System;
using System.Linq;

namespace Torlador.Melbetro.Admin.Services
{
    /// <summary>
    /// 内部用户权限检查服务，用于 TorladorMelbetroApiSecurityService 的检查路由和获取用户id。也可直接使用
    /// </summary>
    public partial class UserPermissionCheckService : BaseService, IUserPermissionCheckService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Share;

        public UserPermissionCheckService() : base(false)
        {
        }

        /// <summary>
        /// Each arg is logged as its text; a null arg stays null.
        /// </summary>
        public void LogError<T>(T code, params object[] args) where T : Enum
        {
            base.LogError<T>(code, (from item in args select item?.ToString()).ToArray());
        }
    }
}
