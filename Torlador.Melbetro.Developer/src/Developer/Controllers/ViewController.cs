/*
 * Serves the HTML view and the JavaScript assets for pages stored as ModelPage records. View finds
 * a page by number and checks that it is enabled. It then resolves the page's model type and the
 * controller named by that type's CURDAttribute, points the web app's startup script at the
 * js/{key}.js route, and renders the page class. AppJs returns that startup script, built from the
 * host's web app settings. JsSdk returns a loader for one controller's services, and Pages returns
 * the page class definition chosen by the page's BaseClass; both report lookup failures as a short
 * script instead of a page.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.WebApi.Obroren;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.Developer.Models;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 视图控制器
    /// </summary>
    [ControllerApiAccessLevel(ApiAccessLevel.Protect)]
    [ControllerRoute("/", "[Controller]", "", "基于redjs框架的最小业务原型的前端系统实现")]
    public class ViewController : Torlador.Melbetro.WebApi.Controllers.ViewController
    {
        /// <summary>
        /// Every GetObject lookup in this controller reads through the session taken from the
        /// shared configuration.
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;


        public ViewController() { }


        [HttpGetService("", "首页")]
        public async Task<Torlador.Melbetro.WebApi.ViewResult> Home()
        {
            var service = GetService<IDevelopService>();
            // The web app is picked by host name, with the X-Host header passed to GetHost.
            var webapp = service.GetWebApp(Request.GetHost("X-Host"));

            return await ErrorPage("开发中...");
        }

        [HttpGetService("{pageno}", "页面")]
        public async Task<Torlador.Melbetro.WebApi.ViewResult> View(String pageno)
        {
            // PageNO is compared as an exact string, so the route segment must match the stored
            // number character for character.
            var model = GetObject<ModelPage>(p => p.PageNO == pageno);
            if (model == null)
            {
                return await NotFoundPage(pageno);
            }

            if (model.Enable == false)
            {
                return await ErrorPage("Page is disabled");
            }

            // Each check below returns an error page, and a later step runs only once the earlier
            // one has found its object.
            var type = model.ModelType;
            var service = GetService<IObrorenPageBuildService>();
            var myType = service.GetMyType(type);
            if (myType == null)
            {
                return await ErrorPage("Page model has not found");
            }

            // The controller is found through the CURDAttribute on the resolved type's Owner, not
            // on the page record.
            var curd = myType.Owner.GetCustomAttribute<CURDAttribute>();
            if (curd == null)
            {
                return await ErrorPage("Page has no authorizated sdk");
            }

            // Controller records are matched on the full type name taken from the attribute.
            var controller = GetObject<Models.Controller>(p => p.FullName == curd.ControllerType.FullName);
            if (controller == null)
            {
                return await ErrorPage("Page sdk not found");
            }

            var svc = GetService<IDevelopService>();
            var webapp = svc.GetWebApp(Request.GetHost("X-Host"));
            // The relative path leads to the AppJs route of this controller, using the controller
            // record's Key.
            webapp.StartupJsUrl = $"./js/{controller.Key}.js";

            var owner = svc.GetClientAppOwner(webapp.MerchKey);
            // The system code is trimmed and lower-cased so the namespace matches the one built in
            // AppJs, JsSdk and Pages.
            var ns = Torlador.Melbetro.WebApi.WebApplication.Instance.SysCode.Trim().ToLower();

            // The class name has the same form as the one Pages defines, for example
            // Torlador.{ns}.pages.Page12 for page 12.
            return await RenderZenPageAsync(webapp, owner, $"Torlador.{ns}.pages.Page{model.PageNO}", "");
        }

        [HttpGetService("js/{key}.js", "应用启动脚本")]
        public async Task<Object> AppJs(String key)
        {
            var ns = Torlador.Melbetro.WebApi.WebApplication.Instance.SysCode.Trim().ToLower();
            var webapp = GetService<IDevelopService>().GetWebApp(Request.GetHost("X-Host"));

            // These settings are handed to the app.js template; the gateway type is lower-cased,
            // and the endpoint and authorization come from the host's web app.
            var dict = new JsonObject();
            dict.Add("accessToken", Guid.Empty.ToString());
            dict.Add("sysCode", ns);
            dict.Add("namespcae", $"Torlador.{ns}.");
            dict.Add("appFolder", "./");
            dict.Add("appAuth", webapp.Authorization);
            dict.Add("gateway", webapp.GatewayType.ToString().ToLower());
            dict.Add("endpoint", webapp.GatewayEndpoint);

            var content = await JsSdkRenderAsync(webapp, "app.js", dict);

            return Content(content, "application/javascript; charset=utf-8");
        }

        [HttpGetService("js/sdk/{key}.js", "服务SDK脚本")]
        public Object JsSdk(String key)
        {
            // Here the controller is looked up by key, not by full name as in View.
            var controller = GetObject<Models.Controller>(key);
            if (controller == null)
            {
                return Content("console.error( 'sdk not found');", "application/javascript; charset=utf-8");
            }

            // The template is lower-cased before the substitutions, so ShortName keeps its case:
            // "api/[controller]/[action]" with ShortName "Order" gives "api/Order/" and then
            // "api/Order" after the trim.
            var ControllerFolder = controller.Template.ToLower().Replace("[controller]", controller.ShortName).Replace("[action]", "").Trim('/');
            // The host goes into a single-quoted JavaScript string, so it is encoded for
            // JavaScript first.
            var host = JavaScriptEncoder.Default.Encode(Request.GetHost("X-Host").ToLower());

            var ns = Torlador.Melbetro.WebApi.WebApplication.Instance.SysCode.Trim().ToLower();
            var builder = new StringBuilder();
            builder.Append("var host = {");
            builder.Append($"            text:'{controller.ShortName}服务',");
            builder.Append($"            name:'{ns}',");
            builder.Append($"            url:'{Request.Scheme}://{host}/', ");
            builder.Append("            index:'dev/index', ");
            builder.Append("             isLoaded:false,");
            // useSSL is true only when the request scheme is exactly "https".
            builder.Append($"            useSSL:{(Request.Scheme == "https").ToString().ToLower()},");
            builder.Append("             controllers:[");
            // The service name is the folder with slashes turned into dots, for example api.Order
            // for the path api/Order.
            builder.Append($"                 {{name:'{ControllerFolder.Replace('/', '.')}',path:'{ControllerFolder}',getDescription:'GetDes'}}");
            builder.Append("               ]");
            builder.Append("           }; ");

            builder.Append("           Torlador.loadServices(host,[],function(data,state){");
            builder.Append("                  if(state=='serviceLoaded'){");
            // Once the services load, an event named after the controller, such as Order-api, is
            // fired with the loaded data.
            builder.Append($"                  torlador.app.fire('{controller.ShortName}-api',data);");
            builder.Append("              }});");

            var content = builder.ToString();

            return Content(content, "application/javascript; charset=utf-8");
        }

        [HttpGetService("pages/{pageno}.js", "页面类脚本")]
        public Object Pages(String pageno)
        {
            // The route segment carries the "Page" prefix of the class name, so the first four
            // characters are dropped: "Page12" looks up PageNO "12".
            var model = GetObject<ModelPage>(p => p.PageNO == pageno.Substring(4));
            if (model == null)
            {
                return Content("alert('page has not found');", "application/javascript;charset=utf-8");
            }

            if (model.Enable == false)
            {
                return Content("alert('page is disabled');", "application/javascript;charset=utf-8");
            }

            var sys = Torlador.Melbetro.WebApi.WebApplication.Instance.SysCode.Trim().ToLower();

            var service = GetService<IObrorenPageBuildService>();

            var type = service.GetMyType(model.ModelType);
            if (type == null)
            {
                return Content("alert('model has not found');", "application/javascript;charset=utf-8");
            }

            var schema = service.GetSchema(type, model.ObfuscateType);

            if (schema == null)
            {
                return Content("alert('对象类型不存在');", "application/javascript;charset=utf-8");
            }

            var pagens = $"Page{model.PageNO}";
            var ns = $"Torlador.{sys}.pages.{pagens}";
            var content = "";

            // Any BaseClass other than these four leaves content empty, so an empty script is
            // returned.
            switch (model.BaseClass)
            {
                case "Torlador.zen.page.ListPage":
                    content = service.DefineListPage(model.PageNO, model.Name, ns, pagens, type, model.ControllerType, schema);
                    break;

                case "Torlador.zen.page.FormPage":
                    content = service.DefineFormPage(model.PageNO, model.Name, ns, pagens, type, model.ControllerType, schema);
                    break;

                case "Torlador.zen.dialog.ListDialog":
                    content = service.DefineListDialog(model.PageNO, model.Name, ns, pagens, type, model.ControllerType, schema);
                    break;

                case "Torlador.zen.dialog.FormDialog":
                    content = service.DefineFormDialog(model.PageNO, model.Name, ns, pagens, type, model.ControllerType, schema);
                    break; 
            }

            return Content(content.ToString(), "application/javascript; charset=utf-8");
        }
    }
}
