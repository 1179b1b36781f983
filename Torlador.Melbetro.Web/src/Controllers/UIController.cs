/*
 * Serves UI page requests: one instance acts as both the route handler and the HTTP handler, turns
 * the request URL into a page path and hands that path to the registered IWebUIService for
 * mapping. ProcessRequest must set Context first, because GetRequestPath and DoUrlRequest both
 * read it, and it wraps the work in a log capture begun and committed on the ILogService. Context
 * is stored in a thread-static field, so the single reusable instance gives each request thread
 * its own context.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.UI;
using System;
using System.Web;
using System.Web.Routing;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// UI控制器
    /// </summary>
    public class UIController : BaseService, IHttpHandler, IRouteHandler
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UIController() : base(false)
        {
        }

        /// <summary>
        /// 服务代理
        /// </summary>
        public override ServiceProxcy LifeScope
        {
            // The lifetime is ServiceProxcy.Sington, which matches GetHttpHandler handing out this
            // same instance for every route match.
            get { return ServiceProxcy.Sington; }
        }

        /// <summary>
        /// 是否可以重用Hander
        /// </summary>
        public bool IsReusable
        {
            // Returning true lets ASP.NET reuse this handler, which works because per-request
            // state lives only in the thread-static _context.
            get { return true; }
        }

        /// <summary>
        /// 当前会话上下文
        /// </summary>
        public HttpContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        /// <summary>
        /// ThreadStatic gives each thread its own copy of this field, shared by every UIController
        /// on that thread; a new thread sees null until ProcessRequest sets it.
        /// </summary>
        [ThreadStatic]
        private static HttpContext _context;


        /// <summary>
        /// 处理用户请求
        /// </summary>
        /// <param name="context">会话上下文</param>
        public virtual void ProcessRequest(HttpContext context)
        {
            this.Context = context;
            // Throws as soon as no IWebUIService is registered, before the log capture begins or
            // the path is read.
            var uiService = ServicesContainer.GetService<IWebUIService>();
            if (uiService == null)    //如果没有定义服务,无法处理
            {
                throw new System.Exception("使用Rsd.Melbetro.Web.Controllers.UIController前必须先注册Rsd.Melbetro.Web.Core.IWebUIService服务或WebUIService服务。");
            }
            // The log capture begins before the path is resolved and is committed after the UI
            // service has mapped the request.
            ServicesContainer.GetService<ILogService>().BeginCapture("");
            var urlpath = GetRequestPath(uiService.PathPrefix, uiService.DefaultIndex);
            DoUrlRequest(uiService, urlpath);
            ServicesContainer.GetService<ILogService>().CommitCapture(null);
        }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="uiService"></param>
        /// <param name="url"></param>
        protected virtual void DoUrlRequest(IWebUIService uiService, string url)
        {
            uiService.WebPathMap(Context, uiService.SourceHost, url, true);
        }

        /// <summary>
        /// 获取请求路径
        /// </summary>
        /// <param name="pathPrefix">请求URL prefix主要用于识别请求管线</param>
        /// <param name="defaultIndex">默认主页</param>
        public string GetRequestPath(string pathPrefix, string defaultIndex = "")
        {
            var context = Context;
            var strurl = "";
            // With a non-empty Path, RawUrl, which keeps the query string, is preferred and Path
            // is the fallback; with an empty Path, the query string itself becomes the URL.
            if (!string.IsNullOrEmpty(context.Request.Path))
            {
                if (!string.IsNullOrEmpty(context.Request.RawUrl))
                {
                    strurl = context.Request.RawUrl.TrimStart('/');
                }
                if (string.IsNullOrEmpty(strurl))
                {
                    strurl = context.Request.Path.TrimStart('/');
                }
            }
            else
            {
                strurl = context.Request.QueryString.ToString();
            }
            // The URL is decoded as UTF-8 first; if the result is Base64, it is decoded again
            // through IEncryptService before any trimming.
            strurl = HttpUtility.UrlDecode(strurl, System.Text.Encoding.UTF8);
            if (StringHelper.IsBase64(strurl))
            {
                strurl = ServicesContainer.GetService<IEncryptService>().DecodeBase64(strurl);
            }

            strurl = strurl.Trim('/');
            // The prefix is removed by length, not by comparing text: with pathPrefix "ui",
            // "ui/home" becomes "/home". Math.Min keeps Substring in range, so a URL shorter than
            // the prefix becomes empty.
            strurl = strurl.Substring(pathPrefix == null ? 0 : Math.Min(pathPrefix.Length, strurl.Length));

            // An empty or whitespace-only remainder falls back to defaultIndex, or to "" when that
            // is null.
            if (string.IsNullOrWhiteSpace(strurl) || string.IsNullOrEmpty(strurl))
            {
                strurl = defaultIndex == null ? "" : defaultIndex;
            }
            return strurl;
        }

        /// <summary>
        /// 获取路由的请求处理器
        /// </summary>
        /// <param name="requestContext">请求上下文</param>
        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Every route match gets this same instance back, in line with IsReusable and the
            // singleton lifetime.
            return this;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            // This controller reports no monitor information.
            return null;
        }
    }
}
