/*
 * Serves no-code pages tied to controllers. Page finds a ControllerPage by name and checks its
 * domain binding against the X-Host header. It resolves the controller and web app, fills in any
 * missing page config or data from cached system settings and saves them, then renders HTML
 * through the build service. The rendered app loads its startup script from js/{page.Key}.js,
 * which AppJs serves by feeding a set of values to the JS SDK renderer. JsSdk emits a script that
 * loads the page controller's services, and PageData returns the stored page data as JSON.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Obroren;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Controller = Torlador.Melbetro.Developer.Models.Controller;
using ViewResult = Torlador.Melbetro.WebApi.ViewResult;
using WebApplication = Torlador.Melbetro.WebApi.WebApplication;

namespace Torlador.Melbetro.Developer.Controllers
{
    [ControllerRoute("/", "[Controller]", "", "Controller内部页面")]
    public class MonitorController : Torlador.Melbetro.WebApi.Controllers.ViewController
    {
       
        /// <summary>
        /// The cast needs Config.GetConfig() to return an OrmMetaPlugin; any other type throws
        /// InvalidCastException.
        /// </summary>
        protected override IDBSession DbSession => ((OrmMetaPlugin)Config.GetConfig()).DbSession;

       
        [HttpGetService("{name}", "Controller页面")]
        public async Task<object> Page(string name)
        {
            // Only the request host is lowercased, so a BindDomainName holding capitals can never
            // match.
            var ju= Request.GetHost("X-Host").ToLower();
            //1.读取页面
            ControllerPage page = GetObject<ControllerPage>(p=>p.PageName==name);
            if (page == null) { return new ViewResult("404 Page Not Found"); }
            // An empty BindDomainName lets any host open the page; otherwise the host must match
            // exactly, and it is HTML-encoded before it is echoed back.
            if (!string.IsNullOrEmpty(page.BindDomainName)&& page.BindDomainName!=ju) 
            {  return new ViewResult("Page Not Authorized to "+ HtmlEncoder.Default.Encode(ju)); }
           
            //2.读取控制器
            Controller controller = GetObject<Controller>(page.ControllerKey);
            if (controller == null) { return new ViewResult("404 Page Controller Not Found"); }

            var service = GetService<IDevelopService>();
            // GetWebApp receives the raw X-Host value, not the lowercased one.
            var app = service.GetWebApp(Request.GetHost("X-Host"));
            // The relative URL resolves beside the page route, so the browser reaches AppJs with
            // this page's key.
            app.StartupJsUrl = $"./js/{page.Key}.js"; //关键在这里，每个Action页面生成对应的JS

            // Any other gateway type keeps the GatewayEndpoint that GetWebApp returned.
            switch (app.GatewayType)
            {
                case Torlador.Melbetro.Core.ApiGatewayType.LimsGateway:
                    app.GatewayEndpoint = "http://gateway.example/gateway/route/";
                    break;
                case Torlador.Melbetro.Core.ApiGatewayType.TorladorGateway:
                    app.GatewayEndpoint = page.SdkUrl;
                    break;
            }

            var owner = service.GetClientAppOwner(app.MerchKey);

            //3.加载模板Html内容
            string html = "";
            if (string.IsNullOrEmpty(page.HtmlFileName))
            {
                html = "<html><body>Page Config Error:Html File Name Is Null.</body></html>";
            }else{
                INoCodeTemplatePageBuildService buildService = GetService<INoCodeTemplatePageBuildService>();
                // If either value is empty, both are reloaded whenever their codes are set, so a
                // page that has config but no data also gets its config replaced from the cache.
                if (string.IsNullOrEmpty(page.PageConfig) || string.IsNullOrEmpty(page.PageData))
                {
                    if (!string.IsNullOrEmpty(page.PageConfigCode))
                    {
                        page.PageConfig = service.GetSystemSettingFromCache(page.PageConfigCode);
                    }
                    if (!string.IsNullOrEmpty(page.PageDataCode))
                    {
                        page.PageData = service.GetSystemSettingFromCache(page.PageDataCode);
                    }
                    // The page is marked Modified before SaveObject so it is saved as a change to
                    // the existing page; once both values are non-empty, later requests skip this
                    // block.
                    page.SetState(ObjectStateType.Modified);
                    SaveObject<ControllerPage>(page, true);
                }
               
                // The page goes in twice, the second time as IMetaProperty; if ControllerPage does
                // not implement that interface, the `as` cast passes null.
                html = await buildService.PageRenderAsync(app, owner, page, page as Torlador.Melbetro.WebApi.Core.IMetaProperty);   
            }
            // Covers both the renderer returning nothing and an empty string.
            if (string.IsNullOrEmpty(html))
            {
                html = "<html><body>No Content</body></html>";
            }
            return new ViewResult(html);
        }
        [HttpGetService("js/{key}.js", "页面启动脚本")]
        public async Task<object> AppJs(string key)
        {
            ControllerPage page = GetObject<ControllerPage>(key);
            if (page == null)
            {
                return Content("console.error( 'page not found');", "application/javascript; charset=utf-8");
            }

            Controller controller = GetObject<Controller>(page.ControllerKey);
            if (controller == null)
            {
                return Content("console.error( 'sdk not found');", "application/javascript; charset=utf-8");
            }
           // SysCode is trimmed and lowercased, so " Lims " becomes "lims" and the namespace value
           // becomes "Torlador.lims.".
           var sysCode= WebApplication.Instance.SysCode.Trim().ToLower();

           var app = GetService<IDevelopService>().GetWebApp(Request.GetHost("X-Host"));
            JsonObject valPairs = new JsonObject();
            valPairs.Add("accessToken", Guid.Empty.ToString());
            valPairs.Add("sysCode", sysCode);
            valPairs.Add("namespcae", "Torlador." + sysCode +".");
            valPairs.Add("appFolder", "./");
            valPairs.Add("appAuth", app.Authorization);
            // The enum name is lowercased, so TorladorGateway is sent as "torladorgateway".
            valPairs.Add("gateway", app.GatewayType.ToString().ToLower());
            valPairs.Add("endpoint", page.SdkUrl);

            INoCodeTemplatePageBuildService buildService = GetService<INoCodeTemplatePageBuildService>();
            // The "app.js" template is rendered with these values in place.
            var js = await buildService.JsSdkRenderAsync(app,"app.js", valPairs);
            return Content(js, "application/javascript; charset=utf-8");
        }
        [HttpGetService("js/sdk/{key}.js", "服务SDK脚本")]
        public object JsSdk(string key)
        {
            ControllerPage page = GetObject<ControllerPage>(key);
            if (page == null)
            {
                return Content("console.error( 'page not found');", "application/javascript; charset=utf-8");
            }

            Controller controller = GetObject<Controller>(page.ControllerKey);
            if (controller == null)
            {
                return Content("console.error( 'sdk not found');", "application/javascript; charset=utf-8");
            }
            //1.页面Js前处理
            string ctr = controller.Template.ToLower()
                .Replace("[controller]", controller.ShortName)
                 .Replace("[action]", "")
                .Trim('/');

            // The host is JavaScript-encoded because it is written inside a quoted JS string
            // below.
            string webHost = JavaScriptEncoder.Default.Encode(Request.GetHost("X-Host").ToLower());
            string sysCode= WebApplication.Instance.SysCode.Trim().ToLower();

            var js = new StringBuilder();
            js.Append(@"var host = {");
            js.Append($@"            text:'{controller.ShortName}服务',");
            js.Append($@"            name:'{sysCode}',");
            js.Append($@"            url:'{Request.Scheme}://{webHost}/', ");
            js.Append($@"            index:'dev/index', ");
            js.Append($@"             isLoaded:false,");
            // useSSL is true only when the request scheme is exactly "https".
            js.Append($@"            useSSL:{(Request.Scheme == "https").ToString().ToLower()},");
            js.Append($@"             controllers:[");
            // The template is lowercased before the replacements, so "api/[Controller]/[action]"
            // with ShortName "Order" becomes "api/Order/", then "api/Order" after trimming, giving
            // name "api.Order" and path "api/Order".
            js.Append($@"                 {{name:'{ctr.Replace('/', '.')}',path:'{ctr}',getDescription:'GetDes'}}");
            js.Append($@"               ]");
            js.Append($@"           }}; ");
            // When the state reaches serviceLoaded, the loaded data is fired as the
            // "{ShortName}-api" event.
            js.Append($@"           Torlador.loadServices(host,[],function(data,state){{");
            js.Append($@"                  if(state=='serviceLoaded'){{");
            js.Append($@"                  torlador.app.fire('{controller.ShortName}-api',data);");
            js.Append($@"              }}}});");
            return Content(js.ToString(), "application/javascript; charset=utf-8");
        }
        [HttpGetService("resource/{key}.json", "页面数据")]
        public object PageData(string key)
        {
            ControllerPage page = GetObject<ControllerPage>(key);
            // A missing page or empty data yields an object whose only field, version, holds the
            // trimmed, lowercased SysCode.
            if (page == null || string.IsNullOrEmpty(page.PageData))
            {
                return new
                {
                    version = WebApplication.Instance.SysCode.Trim().ToLower(),
                };
            }

            // Otherwise the stored PageData string is formatted with the web JSON defaults.
            return JsonHelper.FormatJsonString(page.PageData, JsonSerializerDefaults.Web);
        }
       
    }
}
