/*
 * Adds UI page endpoints to PermController: a page list that can be filtered by keyword, and page
 * creation. Both hand the work to the injected permission service. PramaRule attributes declare
 * the length and required rules for each request parameter.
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
using System.Web;

namespace Torlador.Melbetro.Web.Controllers
{
    public partial class PermController : BaseHttpHandler
    {
        #region 查询

        /// <summary>
        /// 获取UI页面列表
        /// </summary>
        /// <param name="Keyword">关键字</param>
        /// <returns></returns>
        [ApiService("获取UI页面列表", false, ServiceAccessLevel.System, true)]
        [PramaRule("keyword", "关键字【keyword】", 1, 100)]
        public object[] GetPageList([Service]IPermService permSerivce, string keyword)
        {
            // Pages are ordered by the string SortCode, so codes compare as text, not numbers:
            // "10" sorts before "9". Without a keyword all pages are returned. With one, a page
            // matches when Text, Name, ViewType, ServiceName, Group or Description contains it.
            if (string.IsNullOrEmpty(keyword))
                return permSerivce.GetObjects<Page, string>(null, obj => obj.SortCode);
            else
                return permSerivce.GetObjects<Page, string>(obj => obj.Text.Contains(keyword) || obj.Name.Contains(keyword) || obj.ViewType.Contains(keyword)
                || obj.ServiceName.Contains(keyword) || obj.Group.Contains(keyword) || obj.Description.Contains(keyword), obj => obj.SortCode);
        }

        #endregion

        #region 添加

        /// <summary>
        /// 添加UI页面
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="text">标题</param>
        /// <param name="viewType">页面类型</param>
        /// <param name="modelType">对象类型</param>
        /// <param name="serviceName">服务名</param>
        /// <param name="desc">描述</param>
        /// <param name="icon">图标</param>
        /// <param name="code">排序编码</param>
        /// <returns></returns>
        [ApiService("添加UI页面", false, ServiceAccessLevel.System, true)]
        [PramaRule("name", "名称", 1, 100, true)]
        [PramaRule("text", "标题", 1, 100, true)]
        [PramaRule("viewType", "页面类型", 1, 100)]
        [PramaRule("modelType", "对象类型", 1, 100)]
        [PramaRule("serviceName", "服务名", 1, 100)]
        [PramaRule("desc", "描述", 1, 100)]
        [PramaRule("icon", "图标", 1, 100, true)]
        [PramaRule("code", "排序编码", 1, 100, true)]
        public object AddPage([Service]IPermService permSerivce, string name, string text, string viewType, string modelType, string serviceName, string desc, string icon, string code)
        {
            // The service takes the arguments in a different order from the endpoint: code goes
            // third, ahead of viewType and icon. The final true is fixed rather than read from the
            // request.
            return permSerivce.AddPage(name, text, code, viewType, icon, modelType, serviceName, desc, true);
        }

        #endregion
    }
}
