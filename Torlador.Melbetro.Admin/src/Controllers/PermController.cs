/*
 * Offers internal admin operations on roles: listing them by keyword and adding a new one. Listing
 * reads Role rows directly through the controller's query helpers, ordered by SortIndex
 * descending, while adding hands the work entirely to the injected permission service. The request
 * terminal is built lazily once per controller instance from client info and IP, with no user
 * attached.
 */
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Entities;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.DBServices;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Linq;

namespace Torlador.Melbetro.Admin.Controllers
{
    /// <summary>
    /// 权限控制器
    /// </summary>
    [ControllerRoute(
        ApiAccessLevel.API_INTERNAL,
        "权限管理"
    )]
    public sealed class PermController : BaseController
    {
        /// <summary>
        /// The session comes from the shared config on each access, the same way as in the page
        /// controller.
        /// </summary>
        protected override Torlador.Melbetro.Core.IDBSession DbSession { get { return Config.GetConfig().DbSession; } }
        /// <summary>
        /// 终端对象
        /// </summary>
        private RequestTerminal Terminal { get; set; }

        protected override IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // Built once and reused, so later calls on the same controller instance keep the
            // client info and IP from the first call.
            if (Terminal == null)
            {
                Terminal = new RequestTerminal(null, GetClientInfo(), GetClientIp());
            }
            return Terminal;
        }

        /// <summary>
        /// 获取角色
        /// </summary>
        /// <param name="permSerivce"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        [ArgumentRule("keyword", "关键字", 1, 100, false, ValueFilterLevel.Strict)]
        internal object[] GetRoleList([Service]IPermService permSerivce, [FromQuery]string keyword)
        {
            // Without a keyword all roles come back, highest SortIndex first; the injected
            // permission service plays no part in listing.
            if (string.IsNullOrEmpty(keyword))
                return GetObjects<Role, int>(null, obj => obj.SortIndex, SortType.DESC);

            // A keyword matches as a substring of name or description, so "admin" finds a role
            // described as "site admin".
            return GetObjects<Role, int>(obj=>obj.Name.Contains(keyword)||obj.Description.Contains(keyword), obj=>obj.SortIndex, SortType.DESC);
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="permSerivce"></param>
        /// <param name="name"></param>
        /// <param name="desc"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        [ArgumentRule("name", "名称", 1, 100, true, ValueFilterLevel.Strict)]
        [ArgumentRule("desc", "描述", 1, 100, false, ValueFilterLevel.Strict)]
        [ArgumentRule("orgId", "所属部门ID", 0, 999999, false)]
        internal object AddRole([Service]IPermService permSerivce, [FromForm]string name, [FromForm]string desc, [FromForm]long orgId)
        {
            // The third argument is true for every role created here, orgId is forwarded
            // unchanged, and whatever the service returns becomes the response.
            return permSerivce.AddRole(name, desc, true, orgId);
        }
    }
}
