using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Obroren;
using Torlador.Melbetro.WebApi.Controllers;
using ViewResult = Torlador.Melbetro.WebApi.ViewResult;

namespace Torlador.Melbetro.Developer.Controllers;

[ControllerApiAccessLevelAttribute(ApiAccessLevel.Public)]
[ControllerRouteAttribute("/", "[Controller]", "", description: "基于redjs框架的最小业务原型的前端系统实现")]
public class ContentController : Torlador.Melbetro.WebApi.Controllers.ViewController
{
  protected override IDBSession DbSession => ((OrmMetaPlugin) Config.GetConfig()).DbSession;

  [HttpGetService("{pageNo}/{key}", "对象内容页面")]
  public async Task<object> ViewObject(
    [ServiceAttribute] IModelSchemaCacheServcie schemaCacheServcie,
    [ArgumentAttribute("页面编号")] 
    [FromRoute] 
    string pageNo,
    [ArgumentAttribute("对象字符键值")]
    [FromRoute]
    string key,
    [FromQuery]
    string accessToken,
    [FromQuery]
    string browserId,
    [FromQuery]
    params string[] suffix)
  {
    if (string.IsNullOrEmpty(pageNo))
      return new ViewResult<ResultCode>(ResultCode.D302, nameof (pageNo));
    if (string.IsNullOrEmpty(key))
      return new ViewResult<ResultCode>(ResultCode.D302, nameof (key));
    ModelPage pageInfo = GetObject<ModelPage>(p => p.PageNO == pageNo && p.IsTemplate == true, Array.Empty<string>());
    if (pageInfo == null)
      return new ViewResult<ResultCode>(ResultCode.D109, pageNo);
    IMyType myType = MyType.GetTypeByCode(pageInfo.ModelType, true);
    if (myType == null)
      return new ViewResult<ResultCode>(ResultCode.W110, pageInfo.ModelType);
    IEnumerable<CURDAttribute> curdAttrs = ((MemberInfo) myType.Owner).GetCustomAttributes<CURDAttribute>();
    if (curdAttrs.Count<CURDAttribute>() > 0)
    {
      CURDAttribute matched = null;
      foreach (CURDAttribute curdAttribute in curdAttrs)
      {
        if (curdAttribute.CURDFlag != ModelCURDFlag.None)
        {
          if (curdAttribute.ControllerType == null)
          {
            matched = curdAttribute;
            break;
          }
          if (curdAttribute.ControllerType.IsInstanceOfType(this))
          {
            if (curdAttribute.Inherited)
            {
              matched = curdAttribute;
              break;
            }
            if (this.GetType() == curdAttribute.ControllerType)
            {
              matched = curdAttribute;
              break;
            }
          }
        }
      }
      if (matched == null)
        return this.ErrorResult(ResultCode.D200);
      if ((matched.CURDFlag & ModelCURDFlag.Read) == 0)
        return this.ErrorResult(ResultCode.D200);
    }
    IOperation operation = this.GetObject(myType.Owner, key, suffix);
    if (operation == null)
      return new ViewResult<ResultCode>(ResultCode.ObjectNotExists);
    string templateText = pageInfo.BaseClass;
    string html = await this.GetService<ITextTemplateEngineService>(null).RenderTextAsync(templateText, operation.ToJson(pageInfo.ObfuscateType), TemplateFormat.Html);
    return new ViewResult(html);
  }

  [HttpGetService("", "首页")]
  public async Task<ViewResult> Home()
  {
    string host = this.Request.GetHost("X-Host");
    this.GetService<IDevelopService>(null).GetWebApp(host);
    return await this.ErrorPage("开发中...");
  }

  [HttpGetService("{pageno}", "页面")]
  public async Task<ViewResult> View(string pageno)
  {
    ModelPage pageInfo = this.GetObject<ModelPage>(p => p.PageNO == pageno, Array.Empty<string>());
    if (pageInfo == null)
      return await this.NotFoundPage(pageno);
    if (!pageInfo.Enable)
      return await this.ErrorPage("Page is disabled");
    string modelType = pageInfo.ModelType;
    if (this.GetService<IObrorenPageBuildService>(null).GetMyType(modelType) == null)
      return await this.ErrorPage("Page model has not found");
    if (pageInfo.ControllerType == null)
      return await this.ErrorPage("Page has not bound sdk");
    Models.Controller modelController = this.GetObject<Models.Controller>(p => p.FullName == pageInfo.ControllerType, Array.Empty<string>());
    if (modelController == null)
      return await this.ErrorPage("Page sdk not found");
    IDevelopService service = this.GetService<IDevelopService>(null);
    IObrorenWebApp webApp = service.GetWebApp(this.Request.GetHost("X-Host"));
    webApp.StartupJsUrl = $"./js/{modelController.Key}.js";
    IClientAppOwner clientAppOwner = service.GetClientAppOwner(((IRequestClientApp) webApp).MerchKey);
    WebApplication.Instance.SysCode.Trim().ToLower();
    return await this.RenderZenPageAsync(webApp, clientAppOwner, pageInfo.PageClassName, "");
  }

  [HttpGetService("js/{key}.js", "应用启动脚本")]
  public async Task<object> AppJs(string key)
  {
    string sysCode = WebApplication.Instance.SysCode.Trim().ToLower();
    IObrorenWebApp webApp = this.GetService<IDevelopService>(null).GetWebApp(this.Request.GetHost("X-Host"));
    JsonObject data = new JsonObject();
    data.Add("accessToken", Guid.Empty.ToString());
    data.Add("sysCode", sysCode);
    data.Add("namespcae", $"Torlador.{sysCode}.");
    data.Add("appFolder", "./");
    data.Add("appAuth", webApp.Authorization);
    data.Add("gateway", webApp.GatewayType.ToString().ToLower());
    data.Add("endpoint", webApp.GatewayEndpoint);
    string script = await this.JsSdkRenderAsync(webApp, "app.js", data);
    return this.Content(script, "application/javascript; charset=utf-8");
  }

  [HttpGetService("js/sdk/{key}.js", "服务SDK脚本")]
  public object JsSdk(string key)
  {
    Models.Controller controller = this.GetObject<Models.Controller>(key, Array.Empty<string>());
    if (controller == null)
      return this.Content("console.error( 'sdk not found');", "application/javascript; charset=utf-8");
    string controllerPath = controller.Template.ToLower().Replace("[controller]", controller.ShortName).Replace("[action]", "").Trim('/');
    string host = JavaScriptEncoder.Default.Encode(this.Request.GetHost("X-Host").ToLower());
    string sysCode = WebApplication.Instance.SysCode.Trim().ToLower();
    string script = new StringBuilder().Append("var host = {").Append("            text:'" + controller.ShortName + "服务',").Append("            name:'" + sysCode + "',").Append($"            url:'{this.Request.Scheme}://{host}/', ").Append("            index:'dev/index', ").Append("             isLoaded:false,").Append($"            useSSL:{(this.Request.Scheme == "https").ToString().ToLower()},").Append("             controllers:[").Append("                 " + "{name:'" + controllerPath.Replace('/', '.') + "',path:'" + controllerPath + "',getDescription:'GetDes'}").Append("               ]").Append("           }; ").Append("           Torlador.loadServices(host,[],function(data,state){").Append("                  if(state=='serviceLoaded'){").Append("                  torlador.app.fire('" + controller.ShortName + "-api',data);").Append("              }});").ToString();
    return this.Content(script, "application/javascript; charset=utf-8");
  }

  [HttpGetService("pages/{pageno}.js", "页面类脚本")]
  public object Pages(string pageno)
  {
    ModelPage modelPage = this.GetObject<ModelPage>(p => p.PageNO == pageno.Substring(4), Array.Empty<string>());
    if (modelPage == null)
      return this.Content("alert('page has not found');", "application/javascript;charset=utf-8");
    if (!modelPage.Enable)
      return this.Content("alert('page is disabled');", "application/javascript;charset=utf-8");
    if (!modelPage.AutoCodingEnabled)
      return this.Content("alert('page is not support auto coding');", "application/javascript;charset=utf-8");
    IObrorenPageBuildService service = this.GetService<IObrorenPageBuildService>(null);
    IMyType myType = service.GetMyType(modelPage.ModelType);
    if (myType == null)
      return this.Content("alert('model has not found');", "application/javascript;charset=utf-8");
    JsonObject schema = service.GetSchema(myType, modelPage.ObfuscateType);
    if (schema == null)
      return this.Content("alert('对象类型不存在');", "application/javascript;charset=utf-8");
    string sysCode = WebApplication.Instance.SysCode.Trim().ToLower();
    string uniqueClassName = $"Page{modelPage.PageNO}";
    string fullNamespace = $"Torlador.{sysCode}.pages.{uniqueClassName}";
    string script = "";
    switch (modelPage.BaseClass)
    {
      case "Torlador.zen.page.ListPage":
        script = service.DefineListPage(modelPage.PageNO, modelPage.Name, fullNamespace, uniqueClassName, myType, modelPage.ControllerType, schema);
        break;
      case "Torlador.zen.page.FormPage":
        script = service.DefineFormPage(modelPage.PageNO, modelPage.Name, fullNamespace, uniqueClassName, myType, modelPage.ControllerType, schema);
        break;
      case "Torlador.zen.dialog.ListDialog":
        script = service.DefineListDialog(modelPage.PageNO, modelPage.Name, fullNamespace, uniqueClassName, myType, modelPage.ControllerType, schema);
        break;
      case "Torlador.zen.dialog.FormDialog":
        script = service.DefineFormDialog(modelPage.PageNO, modelPage.Name, fullNamespace, uniqueClassName, myType, modelPage.ControllerType, schema);
        break;
      case "Torlador.zen.page.FolderViewPage":
        script = service.DefineFolderViewPage(modelPage.PageNO, modelPage.Name, fullNamespace, uniqueClassName, myType, modelPage.ControllerType, schema);
        break;
      case "Torlador.zen.dialog.FolderViewDialog":
        script = service.DefineFolderViewDialog(modelPage.PageNO, modelPage.Name, fullNamespace, uniqueClassName, myType, modelPage.ControllerType, schema);
        break;
    }
    return this.Content(script.ToString(), "application/javascript; charset=utf-8");
  }
}
