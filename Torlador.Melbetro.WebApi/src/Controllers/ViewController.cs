/*
 * Provides base controllers that answer with server-rendered HTML. In the generic
 * ViewController<TTerminal>, InitialAsync asks the subclass for a terminal through
 * InitialTerminalAsync and stores it in Terminal. The non-generic ViewController builds that
 * terminal from the current request's client info, data owner and language. The page methods share
 * one pattern: a missing class name or app yields a small red HTML message, and otherwise the page
 * build service renders the HTML, which is wrapped in a ViewResult. ErrorPage and NotFoundPage
 * turn a code or path into a message view through ViewResultAsync.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Obroren;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc;

namespace Torlador.Melbetro.WebApi.Controllers
{
    /// <summary>
    /// 视图控制器
    /// </summary>
    public abstract class ViewController : ViewController<IRequestTerminal>
    {
        /// <inheritdoc />
        protected async override Task<ViewResult> ViewResultAsync<T>(T code, params string[] args)
        {
            return await base.ViewResultAsync<T>(code, args);
        }

        /// <inheritdoc />
        protected override async Task<IRequestTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {

            // The terminal comes from three values of the current request: client info, data owner
            // and language. Of these, only the language lookup is awaited.
            IRequestClientInfo clientInfo = base.GetClientInfo();
            Torlador.Melbetro.ORM.Core.IDataOwner dataOwner = base.DataOwner;
            LangCode langCode = await base.GetLangAsync();

            return new RequestTerminal(clientInfo, dataOwner, langCode);
        }
    }


    /// <summary>
    /// 视图控制器
    /// </summary>
    /// <remarks>
    /// 视图控制器请求，需要进行静态资源组件资源封装
    /// </remarks>
    public abstract class ViewController<TTerminal> : BaseController where TTerminal : IRequestTerminal
    {
        /// <summary>
        /// 面板初始化方式
        /// </summary>
        /// <param name="apiService"></param>
        /// <param name="checkToken"></param>
        /// <param name="checkAuthorization"></param>
        protected abstract Task<TTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization);

        /// <summary>
        /// 终端
        /// </summary>
        /// <value></value>
        protected virtual TTerminal Terminal { get; set; }

        /// <inheritdoc />
        internal async override Task InitialAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            #region 初始化SystemBase

            // Any exception from InitialTerminalAsync is caught and written to the console with a
            // timestamp down to milliseconds. InitialAsync still completes, and Terminal keeps its
            // earlier value, which is null if it was never set.
            try
            {
                TTerminal terminal = await InitialTerminalAsync(apiService, checkToken, checkAuthorization);
                // Only the first terminal is kept. If Terminal was already set by a subclass or an
                // earlier call, the newly built one is discarded.
                if (this.Terminal == null) { this.Terminal = terminal; }

            }
            catch (System.Exception exp)
            {
                System.Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + " - 【初始化Terminal异常】- " + exp.ToString());
            }

            #endregion



        }


        #region JS模版渲染

        /// <summary>
        /// 渲染JS渲染线型输出内容
        /// </summary>
        /// <param name="file">相对路径</param>
        /// <param name="data">渲染数据</param>
        /// <returns></returns>
        protected async Task<string> JsSdkRenderAsync(IObrorenWebApp webapp, string file, JsonObject data)
        {

            // The page build service is resolved from the container on each call. file is a
            // relative path, and data supplies the values the template is rendered with.
            return await GetService<INoCodeTemplatePageBuildService>().JsSdkRenderAsync(webapp, file, data);

        }

        #endregion

        #region  MVC响应结果处理



        /// <summary>
        /// 渲染动态模板
        /// </summary>
        /// <param name="webapp">应用</param>
        /// <param name="appOwner">应用所属账户</param>
        /// <param name="page">页面描述</param>
        /// <param name="pageOG">页面所属权限对象组</param>
        /// <returns></returns>
        protected async Task<ViewResult> RenderPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, IObrorenPage page, IMetaProperty pageOG)
        {
            // page is dereferenced first, so a null page throws instead of producing a message.
            // ClassName is checked before webapp, so with both missing the class-name message is
            // returned.
            if (string.IsNullOrEmpty(page.ClassName))
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，未指定ClassName</p>");
            }
            if (webapp == null)
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，请检查授权</p>");
            }
            // Both guard cases above return a ViewResult holding inline HTML rather than throwing.
            // Only a valid class name together with an app reaches the build service.
            string html = await GetService<INoCodeTemplatePageBuildService>().PageRenderAsync(webapp, appOwner, page, pageOG);
            return new ViewResult(html);
        }


        /// <summary>
        /// 渲染动态板块页面
        /// </summary>
        /// <param name="webapp"></param>
        /// <param name="appOwner"></param>
        /// <param name="className"></param>
        /// <param name="masterClassName"></param>
        /// <returns></returns>
        protected async Task<ViewResult> RenderMythsPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName)
        {
            // Same guard order as RenderPageAsync: class name first, then app. masterClassName is
            // not checked and reaches the build service as given, including null or empty.
            if (string.IsNullOrEmpty(className))
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，未指定className</p>");
            }
            if (webapp == null)
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，请检查授权</p>");
            }
            string html = await GetService<INoCodeTemplatePageBuildService>().MythsPageAsync(webapp, appOwner, className, masterClassName);
            return new ViewResult(html);
        }

        /// <summary>
        /// 渲染动态隐士页面
        /// </summary>
        /// <param name="webapp"></param>
        /// <param name="appOwner"></param>
        /// <param name="className"></param>
        /// <param name="masterClassName"></param>
        /// <returns></returns>
        protected async Task<ViewResult> RenderHermitPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName)
        {
            // Identical to RenderMythsPageAsync in its guards and result wrapping. Only the build
            // call differs: the HTML comes from HermitPageAsync.
            if (string.IsNullOrEmpty(className))
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，未指定className</p>");
            }
            if (webapp == null)
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，请检查授权</p>");
            }
            string html = await GetService<INoCodeTemplatePageBuildService>().HermitPageAsync(webapp, appOwner, className, masterClassName);
            return new ViewResult(html);
        }


        /// <summary>
        /// 渲染纯视图页面-禅模式
        /// </summary>
        /// <param name="webapp"></param>
        /// <param name="appOwner"></param>
        /// <param name="className"></param>
        /// <param name="masterClassName"></param>
        /// <returns></returns>
        protected async Task<ViewResult> RenderZenPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName)
        {
            // Same guards and wrapping again. Here the HTML comes from ZenPageAsync.
            if (string.IsNullOrEmpty(className))
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，未指定className</p>");
            }
            if (webapp == null)
            {
                return new ViewResult("<p style=\"color:red;\">无法打开页面，请检查授权</p>");
            }
            string html = await GetService<INoCodeTemplatePageBuildService>().ZenPageAsync(webapp, appOwner, className, masterClassName);
            return new ViewResult(html);
        }

        /// <inheritdoc />
        protected virtual async Task<ViewResult> ViewResultAsync<T>(string tpl, T code, params string[] args) where T : struct, Enum
        {
            // T is limited to enum value types, so code is always an enum member. The request's
            // language is resolved before NewResult is called, and tpl, code and args are passed
            // on unchanged.
            LangCode lang = await base.GetLangAsync();
            ViewResult result = await ViewResult.NewResult<T>(tpl, lang, code, args);

            return result;
        }

        #endregion



        #region 辅助方法集

        /// <summary>
        /// 跳转链接
        /// </summary>
        /// <param name="url"></param>
        protected virtual void RedirectUrl(string url)
        {
            // Response.Redirect only sets the redirect status and Location header. The action is
            // not ended, so code after this call still runs.
            this.Response.Redirect(url);
        }


        /// <summary>
        /// 错误页面代理，通知错误编码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected async Task<ViewResult> ErrorPage([FromQuery] string code)
        {
            // The query value becomes the single message argument that goes with
            // MetaCodes.ErrorInfo.
            return await this.ViewResultAsync(MetaCodes.ErrorInfo, code);
        }


        /// <summary>
        /// 未找到页面，通知无法找到访问的路径
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        protected async Task<ViewResult> NotFoundPage([FromQuery] string page)
        {
            // The requested page path becomes the single message argument that goes with
            // MetaCodes.NotFound.
            return await this.ViewResultAsync(MetaCodes.NotFound, page);
        }

        #endregion


        /// <summary>
        /// PWA配置项
        /// </summary>
        /// <returns></returns>
        [ResponeCache(30)]
        [HttpGetService("{appName}.json", "PWA应用描述", ApiLogStatus.Enable, TokenCheckType.Default, AuthorizationCheckType.CheckAll, PermissionCheckType.NotCheck)]
        public object Manifest(string appName)
        {
            // Every value below is a fixed literal, so each {appName}.json request receives the
            // same manifest whatever appName holds.
            JsonResult json = new JsonResult();
            json.Add("id", "pwa-demo.example");
            json.Add("name", "(Debug)A Professional Digital Tranformation System");
            json.Add("short_name", "DemoApp(Debug)");
            json.Add("start_url", "./debug.html");
            json.Add("description", "DemoApp - A Professional  Digital Tranformation Application(Debug).");
            json.Add("display", "standalone");
            json.Add("background_color", "#fff");

            return json;
        }
    }

}
