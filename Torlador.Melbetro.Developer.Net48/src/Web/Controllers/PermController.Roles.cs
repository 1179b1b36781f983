/*
 * Adds role endpoints to PermController: a role list that can be filtered by keyword, and role
 * creation. Both hand the work to the injected permission service.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core.AuthCentre;
using Torlador.Melbetro.Permission;
using Torlador.Melbetro.Permission.Core;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Web.Utility;
using System;

namespace Torlador.Melbetro.Web.Controllers
{
    public partial class PermController : BaseHttpHandler
    {
        #region 查询

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="Keyword">关键字</param>
        /// <returns></returns>
        [ApiService("获取角色列表", false, ServiceAccessLevel.System, true)]
        [PramaRule("keyword", "关键字", 1, 100)]
        public object[] GetRoleList([Service]IPermService permSerivce, string keyword)
        {
            // With no keyword every role is returned ordered by SortIndex. Otherwise a role
            // matches when its Name or Description contains the keyword as a substring.
            if (string.IsNullOrEmpty(keyword))
                return permSerivce.GetObjects<Role, int>(null, obj => obj.SortIndex);
            else
                return permSerivce.GetObjects<Role, int>(obj => obj.Name.Contains(keyword) || obj.Description.Contains(keyword), obj => obj.SortIndex);
        }

        #endregion

        #region 添加

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="desc">描述</param>
        /// <param name="orgId">所属部门ID</param>
        /// <returns></returns>
        [ApiService("添加角色", false, ServiceAccessLevel.System, true)]
        [PramaRule("name", "名称", 1, 100, true)]
        [PramaRule("desc", "描述", 1, 100)]
        [PramaRule("orgId", "所属部门ID", 1, 100)]
        public object AddRole([Service]IPermService permSerivce, string name, string desc, string orgId)
        {
            // The third argument is fixed to true rather than read from the request, so callers
            // cannot set it. desc and orgId pass through unchanged in the order the service
            // expects.
            return permSerivce.AddRole(name, desc, true, orgId);
        }

        #endregion
    }
}
