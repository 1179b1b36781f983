/*
 * Serves a browser preview of generated pages for a model type. Page renders a shell page, whose
 * startup script app.js carries the app settings and sets the gateway endpoint to js/sdk.js, which
 * registers the model's controller service, while Temp.js returns the page class built for the
 * model. The script actions take modelType, and DefinePage also pageType, from their request's
 * referrer URL. When the model type, its CURD attribute or its controller record is not found,
 * each answers with a small alert or console error script.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using CC = Torlador.Melbetro.WebApi;
using DC = Torlador.Melbetro.Developer.Config;
namespace Torlador.Melbetro.Developer.Controllers
{
    [ControllerApiUsingType(ApiUsingType.WebApi)]
    [ControllerApiAccessLevel(ApiAccessLevel.Public)]
    [ControllerRoute("/", "[Controller]", "", "基于redjs框架的页面预览")]
    public class PreviewController : Torlador.Melbetro.WebApi.Controllers.ViewController
    {
        /// <summary>
        /// The session comes from the developer plugin config, which has to be an OrmMetaPlugin;
        /// any other config type makes this cast throw InvalidCastException.
        /// </summary>
        protected override IDBSession DbSession => ((OrmMetaPlugin)DC.GetConfig()).DbSession;
        #region 返回页面

        /// <summary>
        /// 预览页面
        /// </summary>
        /// <param name="pageType">
        /// {页面类型}
        /// ListPage
        /// ListDialog
        /// FormPage
        /// FormDialog
        /// </param>
        /// <param name="modelType">类型全称</param> 
        /// <returns>返回页面</returns>
        [HttpGetService("{pageType}", "预览页面")]
        public async Task<Object> Page([FromRoute] PageType pageType, [FromQuery] string modelType)
        {
           
            var ds = GetService<IDevelopService>();
            var app = ds.GetWebApp(Request.GetHost("X-Host"));
            // The timestamp query gives each response a new startup script URL, so a cached app.js
            // is not reused.
            app.StartupJsUrl = $"./app.js?t={DateTime.Now.ToLongTimeStamp()}";
            var appOwner = ds.GetClientAppOwner(app.MerchKey);

            // The system code is trimmed and lowercased so that the page name, for example
            // "Torlador.abc.preview.Temp" for code " ABC ", matches the name DefinePage builds.
            string sysCode = CC.WebApplication.Instance.SysCode.Trim().ToLower();
            // The script actions below read modelType and pageType back from their own request's
            // Referer, so the page URL must be the one carrying them.
            return await RenderZenPageAsync(app, appOwner, $"Torlador.{sysCode}.preview.Temp", "");
        }

        [HttpGetService("app.js", "预览启动脚本")]
        public async Task<object> AppJs()
        { 

             // Uri construction throws if the referrer is missing or not an absolute URL.
             var referUri = new Uri(Request.GetUrlReferrer());
            var query = QueryHelpers.ParseQuery(referUri.Query);
            // ParseQuery returns a dictionary, so a referrer without a modelType key throws
            // KeyNotFoundException here; only pageType in DefinePage is checked with ContainsKey.
            var  modelType = query["modelType"].ToString();
            if (GetService<IObrorenPageBuildService>().GetMyType(modelType)==null)
            {
                return Content($"alert('model has not found');", "application/javascript;charset=utf-8");
            }
            string sysCode = CC.WebApplication.Instance.SysCode.Trim().ToLower();
            var webapp = GetService<IDevelopService>().GetWebApp(Request.GetHost("X-Host"));
            // Storing the SDK script URL as the gateway endpoint makes the config's endpoint entry
            // below point the client at JsSdk.
            webapp.GatewayEndpoint = $"./js/sdk.js?t={DateTime.Now.ToLongTimeStamp()}";
            // These keys, spellings included, are the settings handed to JsSdkRenderAsync; sysCode
            // "abc" gives the prefix "Torlador.abc.", and gateway is the lowercased enum name.
            var appConfig = new JsonObject();
            appConfig.Add("accessToken", Guid.Empty.ToString());
            appConfig.Add("sysCode", sysCode);
            appConfig.Add("namespcae", $"Torlador.{sysCode}.");
            appConfig.Add("appFolder", $"../");
            appConfig.Add("appAuth", webapp.Authorization);
            appConfig.Add("gateway", webapp.GatewayType.ToString().ToLower());
            appConfig.Add("endpoint", webapp.GatewayEndpoint);

            var jsContent = await JsSdkRenderAsync(webapp, "app.js", appConfig);
            return Content(jsContent, "application/javascript; charset=utf-8");
        }
        [HttpGetService("js/sdk.js", "预览服务SDK脚本")]
        public Object JsSdk()
        {

            var referUri = new Uri(Request.GetUrlReferrer());
            var query = QueryHelpers.ParseQuery(referUri.Query);
            var modelType = query["modelType"].ToString();


            var mytype = GetService<IObrorenPageBuildService>().GetMyType(modelType);
     
            if (mytype == null)
            {
                return Content($"alert('model has not found');", "application/javascript;charset=utf-8");
            }
            var webapp = GetService<IDevelopService>().GetWebApp(Request.GetHost("X-Host"));
    
            // The attribute is read from the type's Owner, inherited ones included, and only the
            // first one's ControllerType is used.
            var curdAttr = mytype.Owner.GetCustomAttributes<CURDAttribute>(true);
            if (curdAttr == null ||  curdAttr.Length==0 )
            {
                return Content($"console.error( 'model has no authorizated sdk');", "application/javascript; charset=utf-8");
            }
        
        
            // Looks up the stored Controller record by the full name of that controller type.
            var controller = GetObject<Models.Controller>(p => p.FullName == curdAttr[0].ControllerType.FullName);
            if (controller == null)
            {
                return Content($"console.error( 'sdk not found');", "application/javascript; charset=utf-8");
            }

            // Lowercasing happens before the replacements, so ShortName keeps its case: template
            // "Api/[Controller]/[Action]" with ShortName "Order" gives "api/Order/", trimmed to
            // "api/Order", and the controller name below becomes "api.Order".
            var namaspace = controller.Template.ToLower().Replace("[controller]", controller.ShortName).Replace("[action]", "").Trim('/');
            var curReqestHost = Request.GetHost("X-Host").ToLower();
            var sysCode = CC.WebApplication.Instance.SysCode.Trim().ToLower();
            StringBuilder sb = new StringBuilder();
            sb.Append("var host = {");
            sb.Append($"            text:'{controller.ShortName}服务',");
            sb.Append($"            name:'{sysCode}',");
            // The host is JavaScript-encoded because it sits inside a single-quoted script string;
            // useSSL is true only for https requests.
            sb.Append($"            url:'{Request.Scheme}://{JavaScriptEncoder.Default.Encode(curReqestHost)}/', ");
            sb.Append("            index:'dev/index', ");
            sb.Append("             isLoaded:false,");
            sb.Append($"            useSSL:{(Request.Scheme == "https").ToString().ToLower()},");
            sb.Append("             controllers:[");
            sb.Append($"                 {{name:'{namaspace.Replace('/', '.')}',path:'{namaspace}',getDescription:'GetDes'}}");
            sb.Append("               ]");
            sb.Append("           }; ");
            // The generated script loads the services described by host and, once the state is
            // "serviceLoaded", fires the "{ShortName}-api" event with the loaded data.
            sb.Append("           Torlador.loadServices(host,[],function(data,state){");
            sb.Append("                  if(state=='serviceLoaded'){");
            sb.Append($"                  torlador.app.fire('{controller.ShortName}-api',data);");
            sb.Append("              }});");


            return Content(sb.ToString(), "application/javascript; charset=utf-8");
        }
        /// <summary>
        /// 定义类型预览页面
        /// </summary>
        /// <returns>返回文本</returns>
        [HttpGetService("Temp.js", "预览页面类脚本")]
        public Object DefinePage()
        {
            var url = new Uri(Request.GetUrlReferrer());

            var queryString = QueryHelpers.ParseQuery(url.Query);

            var modelType = queryString["modelType"].ToString();
            string pageType = "";
            if (queryString.ContainsKey("pageType"))
            {
                pageType = queryString["pageType"].ToString();
            }
            if(string.IsNullOrEmpty(pageType))
            {
                // Drops the first nine characters, the length of "/preview/", so the path must
                // begin with that prefix; "/preview/FormDialog/" gives "FormDialog".
                pageType = url.AbsolutePath.Substring("/preview/".Length).Trim('/');
            }

            var obroren = GetService<IObrorenPageBuildService>();
            var mytype = obroren.GetMyType(modelType);

            if (mytype == null)
            {
                return Content($"alert('model has not found');", "application/javascript;charset=utf-8");
            }
            var schema = obroren.GetSchema(mytype, NameObfuscateType.CurEnv);
            if (schema == null)
            {
                return Content("alert('类型不存在')", "application/javascript; charset=utf-8");
            }
            var sysCode = CC.WebApplication.Instance.SysCode.Trim().ToLower();
            var shortName = "Temp";
            // This equals the name Page renders, so the defined class matches the page the shell
            // asked for.
            var fullName = $"Torlador.{sysCode}.preview.{shortName}";

            // Every page type is defined with a CURDAttribute carrying ModelCURDFlag.None and page
            // number "00000".
            var curdAttr = new CURDAttribute(ModelCURDFlag.None);
            string content = "";
            // TemplatePage has no case, so it leaves content empty and an empty script is
            // returned.
            switch (pageType.ConvertTo<PageType>(PageType.ListPage))
            {
                case PageType.ListPage:
                    content = obroren.DefineListPage("00000", mytype.Text, fullName, shortName, mytype, curdAttr, schema);
                    break;
                case PageType.ListDialog:
                    content = obroren.DefineListDialog("00000", mytype.Text, fullName, shortName, mytype, curdAttr, schema);
                    break;
                case PageType.FormPage:
                    content = obroren.DefineFormPage("00000", mytype.Text, fullName, shortName, mytype, curdAttr, schema);
                    break;
                case PageType.FormDialog:
                    content = obroren.DefineFormDialog("00000", mytype.Text, fullName, shortName, mytype,curdAttr, schema);
                    break;
                case PageType.FolderViewPage:
                    content = obroren.DefineFolderViewPage("00000", mytype.Text, fullName, shortName, mytype, curdAttr, schema);
                    break;
                case PageType.FolderViewDialog:
                    content = obroren.DefineFolderViewDialog("00000", mytype.Text, fullName, shortName, mytype, curdAttr, schema);
                    break;
            }
            return Content(content.ToString(), "application/javascript; charset=utf-8");
        }
        #endregion
    }
}
