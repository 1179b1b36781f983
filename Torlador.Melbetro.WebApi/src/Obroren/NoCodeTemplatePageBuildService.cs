using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Torlador.Melbetro.WebApi.Obroren
{
    /// <summary>
    /// 基于裸模板（普通模板文件）的页面编译服务
    /// </summary>
    internal class NoCodeTemplatePageBuildService : BaseService, INoCodeTemplatePageBuildService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

        public NoCodeTemplatePageBuildService() : base(false)
        {
        }

        /// <summary>
        /// Throws on a null webapp or an empty HtmlFileName. page and pageOG are dereferenced
        /// without checks, so both must be non-null.
        /// </summary>
        public async Task<string> PageRenderAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, IObrorenPage page, IMetaProperty pageOG)
        {

            if (webapp == null)
            {
                throw new ArgumentNullException("webapp");
            }
            if (string.IsNullOrEmpty(page.HtmlFileName))
            {
                throw new ArgumentNullException("HtmlFileName");
            }

            // ObrorenPath is appended after a slash only when it is non-empty, so an empty path
            // yields just the host with no stray slash.
            var webappUrlPath = webapp.ObrorenHost + (string.IsNullOrEmpty(webapp.ObrorenPath) ? "" : "/" + webapp.ObrorenPath);

            string url = $"http://{webappUrlPath}/{page.HtmlFileName.Trim('/')}?t={webapp.ObrorenVersion}";

            var data = GetData(webapp, appOwner, page, pageOG);

            // An empty PageConfig becomes "{}" unchanged. Otherwise each double quote gets a
            // backslash in front, so {"a":1} is passed to the template as {\"a\":1}.
            var pageConfig = string.IsNullOrEmpty(page.PageConfig) ? "{}" : page.PageConfig.Replace("\"", "\\\"");
            data.Add("config", pageConfig);

            return await RenderTextTemplatePageAsync(url, data);
        }

        /// <summary>
        /// Unlike the other renderers, this one fetches from the sdk folder and renders with the
        /// caller's data exactly as passed. It does not call GetData and does not check its
        /// arguments for null.
        /// </summary>
        public async Task<string> JsSdkRenderAsync(IObrorenWebApp webapp, string file, JsonObject data)
        {
            var webappUrlPath = webapp.ObrorenHost + (string.IsNullOrEmpty(webapp.ObrorenPath) ? "" : "/" + webapp.ObrorenPath);
            string url = $"http://{webappUrlPath}/sdk/{file}?t={webapp.ObrorenVersion}";

            return await RenderTextTemplatePageAsync(url, data);
        }

        /// <summary>
        /// Renders template/zen.html with the two-argument GetData values plus ClassName,
        /// MasterClassName and an empty config.
        /// </summary>
        public async Task<string> ZenPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName)
        {

            if (webapp == null)
            {
                throw new ArgumentNullException("webapp");
            }
            if (string.IsNullOrEmpty(className))
            {
                throw new ArgumentNullException("className");
            }

            var webappUrlPath = webapp.ObrorenHost + (string.IsNullOrEmpty(webapp.ObrorenPath) ? "" : "/" + webapp.ObrorenPath);

            var tpl_file = "zen.html";
            string url = $"http://{webappUrlPath}/template/{tpl_file}?t={webapp.ObrorenVersion}";

            var data = GetData(webapp, appOwner);
            data.Add("ClassName", className);
            data.Add("MasterClassName", masterClassName);
            // config is fixed to "{}" because there is no page whose PageConfig could supply it.
            data.Add("config", "{}");

            return await RenderTextTemplatePageAsync(url, data);
        }

        /// <summary>
        /// Same steps as ZenPageAsync, but with template/hermit.html as the template file.
        /// </summary>
        public async Task<string> HermitPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName)
        {

            if (webapp == null)
            {
                throw new ArgumentNullException("webapp");
            }
            if (string.IsNullOrEmpty(className))
            {
                throw new ArgumentNullException("className");
            }

            var webappUrlPath = webapp.ObrorenHost + (string.IsNullOrEmpty(webapp.ObrorenPath) ? "" : "/" + webapp.ObrorenPath);

            var tpl_file = "hermit.html";
            string url = $"http://{webappUrlPath}/template/{tpl_file}?t={webapp.ObrorenVersion}";

            var data = GetData(webapp, appOwner);
            data.Add("ClassName", className);
            data.Add("MasterClassName", masterClassName);
            data.Add("config", "{}");

            return await RenderTextTemplatePageAsync(url, data);
        }

        /// <summary>
        /// Same steps as ZenPageAsync, but with template/myths.html as the template file.
        /// </summary>
        public async Task<string> MythsPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName)
        {

            if (webapp == null)
            {
                throw new ArgumentNullException("webapp");
            }
            if (string.IsNullOrEmpty(className))
            {
                throw new ArgumentNullException("className");
            }

            var webappUrlPath = webapp.ObrorenHost + (string.IsNullOrEmpty(webapp.ObrorenPath) ? "" : "/" + webapp.ObrorenPath);

            var tpl_file = "myths.html";
            string url = $"http://{webappUrlPath}/template/{tpl_file}?t={webapp.ObrorenVersion}";

            var data = GetData(webapp, appOwner);
            data.Add("ClassName", className);
            data.Add("MasterClassName", masterClassName);
            data.Add("config", "{}");

            return await RenderTextTemplatePageAsync(url, data);
        }


        /// <summary>
        /// 取得总的JsonObject数据结构
        /// </summary>
        /// <param name="webApp"></param>
        /// <param name="appOwner"></param>
        /// <returns></returns>
        private JsonObject GetData(IObrorenWebApp webApp, IClientAppOwner appOwner)
        {
            // appOwner may be null, in which case every owner-derived value is null rather than an
            // exception being thrown. In this overload ProloadImage always equals LogoUrl. sysCode
            // and SysCode carry the same trimmed, lower-cased code under two keys.
            var data = new JsonObject();
            data.Add("obrorenVer", webApp.ObrorenVersion);
            // obrorenHost holds the same host-plus-optional-path string that the public methods
            // use to build template URLs.
            data.Add("obrorenHost", webApp.ObrorenHost + (string.IsNullOrEmpty(webApp.ObrorenPath) ? "" : "/" + webApp.ObrorenPath));
            data.Add("obrorenEdition", webApp.ObrorenEdition.GetValue(""));
            data.Add("sysCode", WebApplication.Instance.SysCode.Trim().ToLower());
            data.Add("appAuth", webApp.Authorization);
            data.Add("gateway", webApp.GatewayType.ToString().ToLower());
            data.Add("endpoint", webApp.GatewayEndpoint);
            data.Add("appjs", webApp.StartupJsUrl);
            data.Add("LogoUrl", webApp.LogoUrl);
            data.Add("ProloadImage", webApp.LogoUrl);
            data.Add("BeiAnNO", webApp.RecordNumber);
            data.Add("CopyRight", appOwner?.CopyRight);
            data.Add("CopyRightYear", appOwner?.CopyRightYear);
            data.Add("CompanyName", appOwner?.CompanyName);
            data.Add("TechSupplier", appOwner?.TechSupplier);
            data.Add("SupportEmail", appOwner?.SupportEmail);
            data.Add("KF", appOwner?.KfLinkUrl);
            data.Add("SysCode", WebApplication.Instance.SysCode.Trim().ToLower());//平台代码用小写，统一规范,跟zen一样

            return data;
        }

        private JsonObject GetData(IObrorenWebApp webApp, IClientAppOwner appOwner, IObrorenPage page, IMetaProperty pageOG)
        {
            // Page-level variant of GetData. It has the same base values as the two-argument
            // overload, plus page SEO fields, Open Graph fields from pageOG and the page's SDK,
            // data and class fields.
            var data = new JsonObject();
            data.Add("obrorenVer", webApp.ObrorenVersion);
            data.Add("obrorenHost", webApp.ObrorenHost + (string.IsNullOrEmpty(webApp.ObrorenPath) ? "" : "/" + webApp.ObrorenPath));
            data.Add("obrorenEdition", webApp.ObrorenEdition.GetValue(""));
            data.Add("sysCode", WebApplication.Instance.SysCode.Trim().ToLower());
            data.Add("appAuth", webApp.Authorization);
            data.Add("gateway", webApp.GatewayType.ToString().ToLower());
            data.Add("endpoint", webApp.GatewayEndpoint);
            data.Add("appjs", webApp.StartupJsUrl);
            data.Add("LogoUrl", webApp.LogoUrl);
            // The page's PreloadImage is used when set; an empty one falls back to the app logo.
            data.Add("ProloadImage", string.IsNullOrEmpty(page.PreloadImage) ? webApp.LogoUrl : page.PreloadImage);
            data.Add("BeiAnNO", webApp.RecordNumber);
            data.Add("CopyRight", appOwner?.CopyRight);
            data.Add("CopyRightYear", appOwner?.CopyRightYear);
            data.Add("CompanyName", appOwner?.CompanyName);
            data.Add("TechSupplier", appOwner?.TechSupplier);
            data.Add("SupportEmail", appOwner?.SupportEmail);
            data.Add("KF", appOwner?.KfLinkUrl);
            data.Add("Title", page.Title);
            data.Add("Keywords", page.Keywords);
            data.Add("Description", page.Description);
            data.Add("OgType", pageOG.Type.GetValue(""));
            data.Add("OgTitle", pageOG.Title);
            data.Add("OgDescription", pageOG.Description);
            data.Add("OgImage", pageOG.Image);
            // OgSiteName falls back to the web app's AppName when pageOG gives none.
            data.Add("OgSiteName", string.IsNullOrEmpty(pageOG.SiteName) ? webApp.AppName : pageOG.SiteName);
            data.Add("OgUrl", pageOG.Url);
            data.Add("OgAuthor", pageOG.Author);
            data.Add("OgReleaseDate", pageOG.ReleaseDate);
            data.Add("OgLocale", pageOG.Locale);
            data.Add("OgAudiosrc", pageOG.Audiosrc);
            data.Add("OgVideosrc", pageOG.Videosrc);


            data.Add("SdkUrl", page.SdkUrl);
            data.Add("DataUrl", page.DataUrl);
            data.Add("ClassName", page.ClassName);
            data.Add("MasterClassName", page.MasterClassName);
            // ShowInMaster is true exactly when the page names a master class. For example, ""
            // gives false and "Layout" gives true.
            data.Add("ShowInMaster", !string.IsNullOrEmpty(page.MasterClassName));
            return data;
        }


        /// <summary>
        /// 获取远程页面模板文件并渲染结果
        /// </summary>
        /// <param name="tplUrl">模板地址</param>
        /// <param name="data">数据定义</param>
        /// <returns></returns>
        private async Task<string> RenderTextTemplatePageAsync(string tplUrl, JsonObject data)
        {
            // Template text is shared across calls in the application inner cache channel named by
            // WebApplication.Instance.
            var appInnerCacheChannel = WebApplication.Instance.ApplicationInnerCacheChannelName;

            var url = new Uri(tplUrl);
            var _url = url.Host + url.AbsolutePath;
            // The lower-cased host and path are hashed with XxHash3 and formatted as lowercase hex
            // to form the cache key.
            var cache_key = _url.ToLower().GetXxHash3().ToString("x");

            var tplHtml = WebApplication.GetDataFromCache<string>(appInnerCacheChannel, cache_key);
            // A missing or empty cached value counts as a miss and triggers a fresh HTTP fetch.
            if (string.IsNullOrEmpty(tplHtml))
            {
                //读取模板
                var response = await HttpGetAsync(tplUrl);
                if (response.Success)
                {
                    // The template is cached and rendered as fetched.
                    tplHtml = response.Respone;
                    //缓存1小时
                    WebApplication.PutDataToCache(appInnerCacheChannel, cache_key, response.Respone, DateTime.Now.AddHours(1), "模板缓存：" + _url);
                }
                else
                {
                    // On a failed fetch, a minimal HTML page carrying the response message is
                    // returned instead of an exception, and nothing is cached.
                    return $"<html><body>Page Error:{response.Message}</body></html>";
                }
            }
            var tpl_engine = GetService<ITextTemplateEngineService>();
            // If the fetched body was itself empty, the engine is given the URL instead of the
            // text and loads it through RenderTextAsync.
            if (!string.IsNullOrEmpty(tplHtml))
            {
                return tpl_engine.RenderTextTemplate(tplHtml, data, TemplateFormat.Double);
            }
            else
            {
                return await tpl_engine.RenderTextAsync(tplUrl, data, TemplateFormat.Double);
            }
        }

        /// <summary>
        /// 监控信息
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            // No monitor information is reported for this service.
            return null;
        }
    }
}
