/*
 * Exposes permission-management endpoints that list and add UI pages, roles and APIs, each
 * delegating to the IPermService passed in as a parameter. The list endpoints pass GetObjects a
 * filter expression and a sort key; a null or empty keyword passes null as the filter, and results
 * are ordered by SortCode or SortIndex. The add endpoints pass their parameters on to the matching
 * Add method of the service, in some cases reordering them or adding fixed values.
 */
using System;
using Torlador.Melbetro;
using Torlador.Melbetro.Permission;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.BizModel;
namespace Torlador.Melbetro.Web.Controllers
{
    public class PermController : Torlador.Melbetro.Web.BaseHttpHandler
    {
        /// <summary>
        /// 获取UI页面列表
        /// </summary>
        /// <param name="permSerivce">权限服务</param>
        /// <param name="keyword">关键词</param>
        [PramaRule("keyword", "关键字【keyword】", 1, 100, false, "", FilterLevel.None)]
        [Torlador.Melbetro.Web.Service.ApiService("获取UI页面列表", false, ServiceAccessLevel.Public, true)]
        public object[] GetPageList([Prama.Service]IPermService permSerivce,
            string keyword)
        {
            // A null or empty keyword lists every page ordered by SortCode; otherwise a page
            // matches when the keyword occurs in any of Text, Name, ViewType, ServiceName, Group
            // or Description.
            if (String.IsNullOrEmpty(keyword))
                return permSerivce.GetObjects<Page, string>(null, obj => obj.SortCode);
            else
                return permSerivce.GetObjects<Page, string>(obj => obj.Text.Contains(keyword)
                   || obj.Name.Contains(keyword)
                   || obj.ViewType.Contains(keyword)
                   || obj.ServiceName.Contains(keyword)
                   || obj.Group.Contains(keyword)
                   || obj.Description.Contains(keyword)
                   , obj => obj.SortCode);
        }

        /// <summary>
        /// 添加UI页面
        /// </summary>
        /// <param name="permSerivce">权限服务</param>
        /// <param name="name">英文名称</param>
        /// <param name="text">标题</param>
        /// <param name="viewType">显示类型</param>
        /// <param name="modelType">类型</param>
        /// <param name="serviceName">服务名</param>
        /// <param name="desc">描述</param>
        /// <param name="icon">图标</param>
        /// <param name="code">排序编码</param>
        [PramaRule("name", "名称", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("text", "标题", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("viewType", "页面类型", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("modelType", "对象类型", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("serviceName", "服务名", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("desc", "描述", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("icon", "图标", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("code", "排序编码", 1, 100, true, "", FilterLevel.None)]
        [ApiService("添加UI页面", false, ServiceAccessLevel.Public, true)]
        public object AddPage([Prama.Service]IPermService permSerivce,
            string name,
            string text,
            string viewType,
            string modelType,
            string serviceName,
            string desc,
            string icon,
            string code)
        {
            // The argument order differs from this method's own: code moves to third place and
            // icon to fifth, so AddPage receives name, text, code, viewType, icon, modelType,
            // serviceName, desc.
            return permSerivce.AddPage(name, text, code, viewType, icon,
                 modelType, serviceName, desc);
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="permSerivce">权限服务</param>
        /// <param name="keyword">关键字</param>
        [PramaRule("keyword", "关键字", 1, 100, false, "", FilterLevel.None)]
        [Torlador.Melbetro.Web.Service.ApiService("获取角色列表", false, ServiceAccessLevel.Public, true)]
        public object[] GetRoleList([Prama.Service]IPermService permSerivce,
            string keyword)
        {
            // Roles are ordered by the integer SortIndex; a keyword matches when it occurs in Name
            // or Description.
            if (String.IsNullOrEmpty(keyword))
                return permSerivce.GetObjects<Role, int>(null, obj => obj.SortIndex);
            else
                return permSerivce.GetObjects<Role, int>(obj => obj.Name.Contains(keyword)
                    || obj.Description.Contains(keyword), obj => obj.SortIndex);
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="permSerivce">权限服务</param>
        /// <param name="name">名称</param>
        /// <param name="desc">描述</param>
        /// <param name="orgId">组织ID</param>
        [PramaRule("name", "名称", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("desc", "描述", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("orgId", "所属部门ID", 1, 100, false, "", FilterLevel.None)]
        [ApiService("添加角色", false, ServiceAccessLevel.Public, true)]
        public object AddRole([Prama.Service]IPermService permSerivce,
            string name,
            string desc,
            string orgId)
        {
            // The third argument to AddRole is fixed to true for every role added through this
            // endpoint, and orgId is passed on as given.
            return permSerivce.AddRole(name, desc, true, orgId);
        }

        /// <summary>
        /// 获取Api列表
        /// </summary>
        /// <param name="permSerivce">权限服务</param>
        /// <param name="keyword">关键字</param>
        [PramaRule("keyword", "关键字【keyword】", 1, 100, false, "", FilterLevel.None)]
        [Torlador.Melbetro.Web.Service.ApiService("获取Api列表", false, ServiceAccessLevel.Public, true)]
        public object GetApiList([Prama.Service]IPermService permSerivce, string keyword)
        {
            // APIs match when the keyword occurs in Path, Group, Text or Description, and are
            // ordered by SortIndex.
            if (String.IsNullOrEmpty(keyword))
                return permSerivce.GetObjects<Api, int>(null, obj => obj.SortIndex);
            else
                return permSerivce.GetObjects<Api, int>(obj => obj.Path.Contains(keyword) ||
                obj.Group.Contains(keyword) || obj.Text.Contains(keyword) ||
                obj.Description.Contains(keyword)
                , obj => obj.SortIndex);
        }

        /// <summary>
        /// 添加Api
        /// </summary>
        /// <param name="permSerivce">权限服务</param>
        /// <param name="path">唯一名【path】</param>
        /// <param name="group">分组</param>
        /// <param name="text">文本</param>
        /// <param name="desc">描述</param>
        /// <param name="level">API优先级</param>
        /// <param name="session">验证会话</param>
        /// <param name="log">记录日志</param>
        /// <param name="thread">线程执行</param>
        /// <param name="block">阻塞执行</param>
        /// <param name="enable">可用</param>
        [PramaRule("path", "名称【path】", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("group", "分组【group】", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("text", "文本【text】", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("desc", "描述【desc】", 1, 100, false, "", FilterLevel.None)]
        [PramaRule("level", "名称【level】", 1, 100, true, "", FilterLevel.None)]
        [PramaRule("session", "验证会话【session】", typeof(bool), true, null, FilterLevel.None)]
        [PramaRule("log", "记录日志【log】", typeof(bool), true, null, FilterLevel.None)]
        [PramaRule("thread", "线程执行【thread】", typeof(bool), true, null, FilterLevel.None)]
        [PramaRule("block", "阻塞执行【block】", typeof(bool), true, null, FilterLevel.None)]
        [PramaRule("enable", "可用【enable】", typeof(bool), true, null, FilterLevel.None)]
        [ApiService("添加Api", false, ServiceAccessLevel.Public, true)]
        public object AddApi([Prama.Service]IPermService permSerivce,
            string path,
            string group,
            string text,
            string desc,
            string level,
            bool session,
            bool log,
            bool thread,
            bool block,
             bool enable
        )
        {
            // The version argument is fixed at "1.0" and desc moves after block, so AddApi
            // receives path, group, text, version, level, the session, log, thread and block
            // flags, then desc and enable.
            return permSerivce.AddApi(path, group, text, "1.0", level, session, log,
                thread, block, desc, enable);
        }
    }
}
