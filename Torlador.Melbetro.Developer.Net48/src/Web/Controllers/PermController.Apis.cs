/*
 * Adds API-registry endpoints to PermController: one lists Api records, optionally filtered by
 * keyword, and one creates a record. Both take the permission service as an injected parameter and
 * hand the work to it. The PramaRule attributes above each method declare length, type and
 * required rules for its request parameters.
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
        /// 获取Api列表
        /// </summary>
        /// <param name="Keyword">关键字</param>
        /// <returns></returns>
        [ApiService("获取Api列表", false, ServiceAccessLevel.System, true)]
        [PramaRule("keyword", "关键字【keyword】", 1, 100)]
        public object GetApiList([Service]IPermService permSerivce, string keyword)
        {
            // A null or empty keyword passes a null filter, so all Api records come back ordered
            // by SortIndex. Otherwise a record matches when the keyword occurs as a substring of
            // Path, Group, Text or Description; for example, keyword "user" matches path
            // "/user/list".
            if (string.IsNullOrEmpty(keyword))
                return permSerivce.GetObjects<Api, int>(null, obj => obj.SortIndex);
            else
                return permSerivce.GetObjects<Api, int>(obj => obj.Path.Contains(keyword) || obj.Group.Contains(keyword) || obj.Text.Contains(keyword) || obj.Description.Contains(keyword), obj => obj.SortIndex);
        }

        #endregion

        #region 添加
        
        /// <summary>
        /// 添加Api
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="group">分组</param>
        /// <param name="text">文本</param>
        /// <param name="desc">描述</param>
        /// <param name="level">级别</param>
        /// <param name="session">会话</param>
        /// <param name="log">日志</param> 
        /// <param name="thread">线程执行</param>
        /// <param name="block">阻塞执行</param>
        /// <param name="enable">可用</param>
        /// <returns></returns>
        [ApiService("添加Api", false, ServiceAccessLevel.System, true)]
        [PramaRule("path", "名称【path】", 1, 100, true)]
        [PramaRule("group", "分组【group】", 1, 100)]
        [PramaRule("text", "文本【text】", 1, 100, true)]
        [PramaRule("desc", "描述【desc】", 1, 100)]
        [PramaRule("level", "名称【level】", 1, 100, true)]
        [PramaRule("session", "验证会话【session】", typeof(bool), true)]
        [PramaRule("log", "记录日志【log】", typeof(bool), true)]
        [PramaRule("thread", "线程执行【thread】", typeof(bool), true)]
        [PramaRule("block", "阻塞执行【block】", typeof(bool), true)]
        [PramaRule("enable", "可用【enable】", typeof(bool), true)]
        public object AddApi([Service]IPermService permSerivce, string path, string group, string text, string desc, string level, bool session, bool log, bool thread, bool block, bool enable)
        {
            // The service takes its arguments in a different order from this endpoint. A fixed
            // "1.0" fills the fourth slot, which has no request parameter, and desc moves after
            // block, so any change to the service signature must keep this mapping in step.
            return permSerivce.AddApi(path, group, text, "1.0", level, session, log, thread, block, desc, enable);
        }

        #endregion
    }
}
