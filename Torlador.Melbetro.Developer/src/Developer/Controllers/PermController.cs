/*
 * Administrative endpoints for the permission model: listing and adding UI pages, roles and API
 * entries. List actions read entities directly through GetObjects, with an optional keyword filter
 * and a fixed sort key. Add actions hand their validated parameters to the injected permission
 * service. The database session is taken from the global configuration, the same way as in the
 * developer controller.
 */
using System;
using System.Linq;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Conditions;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Permission;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 开发框架控制器
    /// </summary>
    public sealed class PermController : BaseController
    {
        #region Implements Overrides
        public override IDBSession DbSession
        {
            get
            {
                return (IDBSession)Config.GetConfig().DbSession;
            }
        }
        #endregion

        #region Menu

        /// <summary>
        /// 获取UI页面列表
        /// </summary>
        /// <param name="keyword"></param>
        [PramaRule("keyword", "关键字【keyword】", 1, 100, false, "")]
        [ApiService("获取UI页面列表", false)]
        public dynamic[] GetPageList(string keyword)
        {
            // An empty keyword lists every page by SortCode; otherwise a page matches when the
            // keyword appears in any of text, name, view type, service name, group or description.
            if (string.IsNullOrEmpty(keyword))
            {
                return this.GetObjects<Page, string>(null, obj => obj.SortCode, SortType.ASC);
            }
            return this.GetObjects<Page, string>(obj => obj.Text.Contains(keyword) || obj.Name.Contains(keyword)||obj.ViewType.Contains(keyword) || obj.ServiceName.Contains(keyword) || obj.Group.Contains(keyword) || obj.Description.Contains(keyword), obj => obj.SortCode, SortType.ASC);
        }

        /// <summary>
        /// 添加UI页面
        /// </summary>
        [PramaRule("name", "名称", 1, 100)]
        [PramaRule("text", "标题", 1, 100)]
        [PramaRule("viewType", "页面类型", 1, 100, false, "")]
        [PramaRule("modelType", "对象类型", 1, 100, false, "")]
        [PramaRule("serviceName", "服务名", 1, 100, false, "")]
        [PramaRule("desc", "描述", 1, 100, false, "")]
        [PramaRule("icon", "图标", 1, 100)]
        [PramaRule("code", "排序编码", 1, 100)]
        [ApiService("添加UI页面")]
        public dynamic AddPage([Service]IPermService permSerivce, String name, String text, String viewType, String modelType, String serviceName, String desc, String icon, String code)
        {
            // The service takes its arguments in a different order than this action: code follows
            // text, and icon follows viewType. The trailing true is passed for every page added
            // here.
            return permSerivce.AddPage(name, text, code, viewType, icon, modelType, serviceName, desc, true);
        }
        #endregion
        #region Role

        [PramaRule("keyword", "关键字", 1, 100, false, "")]
        [ApiService("获取角色列表")]
        public dynamic[] GetRoleList([Service]IPermService permSerivce, String keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                // Roles are ordered by SortIndex; with a keyword, a role matches on name or
                // description.
                return this.GetObjects<Role, int>(null, obj => obj.SortIndex, SortType.ASC);
            }
            return this.GetObjects<Role, int>(obj => obj.Name.Contains(keyword) || obj.Description.Contains(keyword), obj => obj.SortIndex, SortType.ASC);
        }
        [PramaRule("name", "名称", 1, 100)]
        [PramaRule("desc", "描述", 1, 100, false, "")]
        [PramaRule("orgId", "所属部门ID", 1, 100, false, "")]
        [ApiService("添加角色")]
        public dynamic AddRole([Service]IPermService permSerivce, String name, String desc, String orgId)
        {
            // The fixed true argument sits between desc and orgId in the service's argument order.
            return permSerivce.AddRole(name, desc, true, orgId);
        }
        #endregion

        #region Api
        /// <summary>
        /// 获取Api列表
        /// </summary>
        /// <param name="keyword"></param>
        [PramaRule("keyword", "关键字【keyword】", 1, 100, false, "")]
        [ApiService("获取Api列表", false)]
        public dynamic GetApiList([Service]IPermService permSerivce, String keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                // Api entries match a keyword on path, group, text or description, and are ordered
                // by SortIndex.
                return this.GetObjects<Api, int>(null, obj => obj.SortIndex, SortType.ASC);
            }
            return this.GetObjects<Api, int>(obj => obj.Path.Contains(keyword) || obj.Group.Contains(keyword) || obj.Text.Contains(keyword) || obj.Description.Contains(keyword), obj => obj.SortIndex, SortType.ASC);
        }

        /// <summary>
        /// 添加Api
        /// </summary>
        [PramaRule("path", "名称【path】", 1, 100)]
        [PramaRule("group", "分组【group】", 1, 100, false, "")]
        [PramaRule("text", "文本【text】", 1, 100)]
        [PramaRule("desc", "描述【desc】", 1, 100, false, "")]
        [PramaRule("level", "名称【level】", 1, 100)]
        [PramaRule("session", "验证会话【session】", typeof(bool), true)]
        [PramaRule("log", "记录日志【log】", typeof(bool), true)]
        [PramaRule("thread", "线程执行【thread】", typeof(bool), true)]
        [PramaRule("block", "阻塞执行【block】", typeof(bool), true)]
        [PramaRule("enable", "可用【enable】", typeof(bool), true)]
        [ApiService("添加Api")]
        public dynamic AddApi([Service]IPermService permSerivce, String path, String group, String text, String desc, String level, bool session,bool log,bool thread,bool block,bool enable)
        {
            // The literal "1.0" is passed in fourth position for every Api added here, and desc
            // moves after block in the service's argument order; the boolean flags keep their
            // request order.
            return permSerivce.AddApi(path, group, text, "1.0", level, session, log, thread, block, desc, enable);
        }

        #endregion
    }

}
