/*
 * Reconciles what the running web application has loaded with rows stored in the database for the
 * current project (ServicesContainer.ProjectId): plugins, controllers and their pages, routed
 * APIs, ORM model types and model pages. Each Sync method loads the existing rows and indexes them
 * by a name key. It marks matched rows Changed and new ones Added, then collects the old rows the
 * matching left unmarked for deletion; the two page syncs never delete. Each Sync method records a
 * VersionLog per addition or deletion, stamped with the caller's publishTime, and saves in the
 * order posts, deletes, logs. SyncControllerPages and SyncModelPages read stored Controller rows,
 * so they see only what SyncControllers has already written.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Obroren;
using Torlador.Melbetro.Developer.Entities;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Developer.Services;
using Exception = System.Exception;

internal class DevelopService : BizBaseService, IDevelopService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;

    /// <summary>
    /// Read from the OrmMetaPlugin config on every access; CheckDBReady uses it directly for the
    /// connection test and the table schema lookups.
    /// </summary>
    protected override IDBSession DbSession
    {
        get { return Config.GetConfig<OrmMetaPlugin>().DbSession; }
    }
    /// <summary>
    /// Set once by the constructor and only read by GetSystemSettingFromCache, so every cache
    /// lookup this service makes goes to the same channel.
    /// </summary>
    private string SystemSettingCacheChannelName { get; set; }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }
    /// <summary>
    /// The channel name is the only per-instance state this class keeps;
    /// SyncControllerPageDataFromCache depends on it through GetSystemSettingFromCache.
    /// </summary>
    public DevelopService(string sysSettingCacheChannelName) : base(false)
    {
        SystemSettingCacheChannelName = sysSettingCacheChannelName;
    }

    /// <summary>
    /// 获取系统配置信息数据
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public string GetSystemSettingFromCache(string code)
    {
        // The code is the cache key within the configured channel; SyncControllerPageDataFromCache
        // treats a null or empty result as "no value" and keeps the page's stored data.
        return WebApplication.GetDataFromCache<string>(SystemSettingCacheChannelName, code);
    }


    /// <summary>
    /// 检查所有DB表是否已创建
    /// </summary>
    /// <returns></returns>
    public bool CheckDBReady()
    {
        // Receives the connection error text from TestingConnection; the method discards it and
        // reports only false.
        string err = "";
        if (!DbSession.DbService.TestingConnection(ref err))
        {
            return false;
        }
        // Checks four tables in a fixed order (ServerCom, Controller, Api, Model) and returns
        // false at the first one whose schema lookup yields zero entries. Tables other than these
        // four are not checked.
        string tableName = MyType.GetType<ServerCom>().GetTableName();
        if (DbSession.GetDbTableSchemas(tableName).Length == 0)
        {
            return false;
        }
        tableName = MyType.GetType<Models.Controller>().GetTableName();
        if (DbSession.GetDbTableSchemas(tableName).Length == 0)
        {
            return false;
        }
        tableName = MyType.GetType<Api>().GetTableName();
        if (DbSession.GetDbTableSchemas(tableName).Length == 0)
        {
            return false;
        }
        tableName = MyType.GetType<Developer.Models.Model>().GetTableName();
        if (DbSession.GetDbTableSchemas(tableName).Length == 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 更新WebApplication的ApiMetaPlugin信息到数据库
    /// </summary>
    /// <param name="publishTime"></param>
    public int SyncMetaPlugins(long publishTime)
    {
        // Logs are collected during matching and deletion and saved last, after the plugin rows
        // they describe.
        List<VersionLog> logs = new List<VersionLog>();
        // Only rows with Id > 0 that belong to the current project take part; rows of other
        // projects are never matched, updated or deleted here.
        var oldItems = GetObjects<ServerCom>(obj => obj.Id > 0 && obj.ProjectId == ServicesContainer.ProjectId);
        // The first row per Code wins. A later duplicate is never marked, so it lands in deletes
        // below: two stored rows with code "A" leave the first updated and the second deleted with
        // a "删除" log.
        Dictionary<string, ServerCom> oldCodes = new Dictionary<string, ServerCom>();
        foreach (ServerCom item in oldItems)
        {
            if (!oldCodes.ContainsKey(item.Code))
            {
                oldCodes.Add(item.Code, item);
            }
        }
        List<ServerCom> posts = new List<ServerCom>();
        // Each loaded plugin either reuses its stored row (Changed) or gets a new row (Added) plus
        // an "添加" log naming its assembly.
        foreach (ApiMetaPlugin item in WebApplication.Instance.Plugins)
        {
            ServerCom com = null;
            if (oldCodes.ContainsKey(item.Code))
            {
                com = oldCodes[item.Code];
                com.SetState(ObjectStateType.Changed);
            }
            else
            {
                com = new ServerCom();
                com.Code = item.Code;
                com.SetState(ObjectStateType.Added);
                VersionLog log = new VersionLog() { Content = "添加MetaPlugin:" + item.AssemblyName, PublishTime = publishTime };
                log.SetState(ObjectStateType.Added);
                logs.Add(log);
            }
            // All descriptive fields are overwritten from the plugin on every sync, for existing
            // rows as well as new ones, so edits made to these columns in the database do not
            // survive a sync.
            com.Title = item.Title;
            com.AssemblyName = item.AssemblyName;
            com.Version = item.Version;
            com.Category = item.Category;
            com.Icon = item.Logo;
            // Stores the error code enum's full type name, or an empty string when the plugin
            // declares none.
            com.ErrorCodeType = item.ErrorCodeType == null ? "" : item.ErrorCodeType.FullName;
            com.ErrorCodeStart = item.ErrorCodeStart;
            com.ErrorCodeEnd = item.ErrorCodeEnd;
            com.Developer = item.Developer;
            com.Desc = item.Description;
            com.IsFramework = item.IsFramework;
            com.Copyright = item.License;
            posts.Add(com);
        }
        List<ServerCom> deletes = new List<ServerCom>();
        // Any stored row that the matching loop left without an Added or Changed mark no longer
        // has a loaded plugin, so it is deleted and logged.
        foreach (ServerCom item in oldItems)
        {
            if (item.HasState(ObjectStateType.Added) == false && item.HasState(ObjectStateType.Changed) == false)
            {
                deletes.Add(item);
                VersionLog log = new VersionLog() { Content = "删除MetaPlugin:" + item.AssemblyName, PublishTime = publishTime };
                log.SetState(ObjectStateType.Added);
                logs.Add(log);
            }
        }
        // Returns the count of all loaded plugins written, existing plus new, not the number of
        // changes.
        SaveObjects(posts.ToArray());
        DeleteObjects(deletes.ToArray());
        SaveObjects(logs.ToArray());
        return posts.Count;
    }

    /// <summary>
    /// 更新WebApplication应用程序加载的控制器列表到数据库
    /// </summary>
    public int SyncControllers(long publishTime)
    {
        List<VersionLog> logs = new List<VersionLog>();
        // Same filter as SyncMetaPlugins: Id > 0 and the current project only.
        var oldItems = GetObjects<Models.Controller>(obj => obj.Id > 0 && obj.ProjectId == ServicesContainer.ProjectId);
        Dictionary<string, Models.Controller> oldCodes = new Dictionary<string, Models.Controller>();
        foreach (Models.Controller item in oldItems)
        {
            // a row with no name (testing/orm saves rows of null values) matches no controller and is deleted below
            if (item.FullName != null && !oldCodes.ContainsKey(item.FullName))
            {
                oldCodes.Add(item.FullName, item);
            }
        }
        List<Models.Controller> posts = new List<Models.Controller>();
        // Controllers are taken from each plugin's Controllers list, so only controller types
        // registered with a loaded plugin are synced.
        foreach (ApiMetaPlugin item in WebApplication.Instance.Plugins)
        {
            foreach (var type in item.Controllers)
            {
                Models.Controller controller = null;
                // Matched by the type's full name. A controller type listed by two plugins reuses
                // the same stored row twice, and the last plugin's AssemblyName wins.
                if (oldCodes.ContainsKey(type.FullName))
                {
                    controller = oldCodes[type.FullName];
                    controller.SetState(ObjectStateType.Changed);
                }
                else
                {
                    controller = new Models.Controller();
                    controller.FullName = type.FullName;
                    controller.SetState(ObjectStateType.Added);
                    VersionLog log = new VersionLog() { Content = "添加Controller:" + type.FullName, PublishTime = publishTime };
                    log.SetState(ObjectStateType.Added);
                    logs.Add(log);
                }
                // AssemblyName comes from the owning plugin, not from the controller type's own
                // assembly.
                controller.AssemblyName = item.AssemblyName;
                controller.GUID = type.GUID.ToString();
                controller.BaseClass = type.BaseType.FullName;
                controller.Name = type.Name;
                // Strips the 10-character "Controller" suffix, for example "UserController" gives
                // "User"; a type named just "Controller" gives an empty short name, and a name
                // without the suffix is kept as is.
                controller.ShortName = type.Name.EndsWith("Controller") ? type.Name.Substring(0, type.Name.Length - 10) : type.Name;
                var controllerRoute = type.GetCustomAttribute<ControllerRouteAttribute>();
                // Without a ControllerRouteAttribute these three fields are stored as null.
                controller.AreaPath = controllerRoute?.AreaPath;
                controller.Template = controllerRoute?.Template;
                controller.Description = controllerRoute?.Description;
                var attr_controllerApiAccessLevel = type.GetCustomAttribute<ControllerApiAccessLevelAttribute>();
                // When an attribute is missing the defaults are AccessLevel None, AccessScope
                // Manage and UsingType Any.
                controller.AccessLevel = attr_controllerApiAccessLevel == null ? ApiAccessLevel.None : attr_controllerApiAccessLevel.AccessLevel;
                var attr_controllerApiAccessScope = type.GetCustomAttribute<ControllerApiAccessScopeAttribute>();
                controller.AccessScope = attr_controllerApiAccessScope == null ? ApiAccessScope.Manage : attr_controllerApiAccessScope.AccessScope;
                var attr_controllerApiUsingType = type.GetCustomAttribute<ControllerApiUsingTypeAttribute>();
                controller.UsingType = attr_controllerApiUsingType == null ? ApiUsingType.Any : attr_controllerApiUsingType.UsingType;
                posts.Add(controller);
            }
        }
        List<Models.Controller> deletes = new List<Models.Controller>();
        // Stored controllers whose type is no longer loaded, plus duplicate and nameless rows, are
        // deleted and logged.
        foreach (Models.Controller item in oldItems)
        {
            if (item.HasState(ObjectStateType.Added) == false && item.HasState(ObjectStateType.Changed) == false)
            {
                deletes.Add(item);
                VersionLog log = new VersionLog() { Content = "删除Controller:" + item.FullName, PublishTime = publishTime };
                log.SetState(ObjectStateType.Added);
                logs.Add(log);
            }
        }
        SaveObjects(posts.ToArray());
        DeleteObjects(deletes.ToArray());
        SaveObjects(logs.ToArray());
        return posts.Count;
    }

    /// <summary>
    /// 同步控制器关联的前端页面
    /// </summary>
    /// <param name="publishTime"></param>
    /// <returns></returns>
    public int SyncControllerPages(long publishTime)
    {
        List<VersionLog> logs = new List<VersionLog>();
        // Pages can only attach to controllers that already have a stored row, so this must run
        // after SyncControllers to pick up new controllers.
        var controllers = GetObjects<Models.Controller>(obj => obj.Id > 0 && obj.ProjectId == ServicesContainer.ProjectId);
        Dictionary<string, Models.Controller> controllerMaps = new Dictionary<string, Models.Controller>();
        foreach (Models.Controller item in controllers)
        {
            if (!controllerMaps.ContainsKey(item.FullName))
            {
                controllerMaps.Add(item.FullName, item);
            }
        }
        var oldItems = GetObjects<ControllerPage>(obj => obj.Id > 0 && obj.ProjectId == ServicesContainer.ProjectId);
        Dictionary<string, ControllerPage> oldPages = new Dictionary<string, ControllerPage>();

        foreach (ControllerPage item in oldItems)
        {
            // 页面名称不可重复 (a row with no name, as testing/orm saves them, matches no page)
            if (item.PageName != null && oldPages.ContainsKey(item.PageName.ToLower()) == false)
            {
                // Keys are lower-cased, so stored page names "Home" and "home" are treated as one
                // page and only the first found is indexed.
                oldPages.Add(item.PageName.ToLower(), item);
            }
        }
        List<ControllerPage> posts = new List<ControllerPage>();
        foreach (ApiMetaPlugin item in WebApplication.Instance.Plugins)
        {
            foreach (Type type in item.Controllers)
            {
                var attr = type.GetCustomAttribute<ControllerPageAttribute>();
                // A controller type contributes a page only when it carries
                // ControllerPageAttribute and has a stored Controller row; otherwise it is skipped
                // without a log.
                if (attr != null && controllerMaps.ContainsKey(type.FullName))
                {
                    Models.Controller controller = controllerMaps[type.FullName];
                    ControllerPage page = null;
                    // The attribute name is compared case-insensitively against stored pages; an
                    // existing page keeps its stored Title, PageName and URLs.
                    if (oldPages.ContainsKey(attr.Name.ToLower()))
                    {
                        page = oldPages[attr.Name.ToLower()];
                        page.SetState(ObjectStateType.Changed);
                    }
                    else
                    {
                        // A new page takes its ControllerKey and ControllerFullName from the
                        // stored controller row, not from the type.
                        page = new ControllerPage();
                        page.ControllerKey = controller.Key;
                        page.ControllerFullName = controller.FullName;
                        page.PageName = attr?.Name;

                        page.Title = controller.ShortName + "控制类默认页面";
                        page.Description = controller.Description;

                        page.PreloadImage = "";
                        page.HtmlFileName = attr?.HtmlFilePath;
                        // Both URLs are built from the page's Key as it stands right after
                        // construction; for example a Key of "abc" gives "./js/sdk/abc.js" and
                        // "./resource/abc.json".
                        page.SdkUrl = "./js/sdk/" + page.Key + ".js";
                        page.DataUrl = "./resource/" + page.Key + ".json";
                        page.SetState(ObjectStateType.Added);

                        VersionLog log = new VersionLog() { Content = "添加ControllerPage:" + attr.Name + "," + controller.FullName, PublishTime = publishTime };
                        log.SetState(ObjectStateType.Added);
                        logs.Add(log);
                    }

                    // The attribute only fills blanks: a value already stored wins, so changing
                    // ClassName, HtmlFilePath or the data codes on the attribute does not update
                    // an existing page whose column is set.
                    if (string.IsNullOrEmpty(page.ClassName))
                    {
                        page.ClassName = attr?.ClassName;
                    }
                    if (string.IsNullOrEmpty(page.MasterClassName))
                    {
                        page.MasterClassName = attr?.MasterClassName;
                    }

                    if (string.IsNullOrEmpty(page.HtmlFileName))
                    {
                        page.HtmlFileName = attr?.HtmlFilePath;
                    }
                    if (string.IsNullOrEmpty(page.PageConfigCode))
                    {
                        page.PageConfigCode = attr?.PageConfigCode;
                    }
                    if (string.IsNullOrEmpty(page.PageDataCode))
                    {
                        page.PageDataCode = attr?.PageDataCode;
                    }
                    if (string.IsNullOrEmpty(page.Description))
                    {
                        page.Description = controller.Description;
                    }

                    posts.Add(page);
                }
            }
        }
        // 删除的不同步
        SaveObjects(posts.ToArray());
        SaveObjects(logs.ToArray());
        // Returns the number of pages written, matched and new; stored pages without a matching
        // controller are left as they are.
        return posts.Count();
    }

    /// <summary>
    /// 同步关联系统参数字段
    /// </summary>
    /// <returns></returns>
    public int SyncControllerPageDataFromCache()
    {
        // Loads every page that is neither disabled nor locked; unlike the other syncs there is no
        // ProjectId condition here.
        ControllerPage[] entities = GetObjects<ControllerPage>(p => p.Disabled == false && p.Locked == false);
        foreach (ControllerPage page in entities)
        {
            // PageConfig is replaced only when the cache has a non-empty value for the page's
            // config code; otherwise the stored config stays.
            if (!String.IsNullOrEmpty(page.PageConfigCode))
            {
                string data = GetSystemSettingFromCache(page.PageConfigCode);
                if (!String.IsNullOrEmpty(data))
                {
                    page.PageConfig = data;
                }
            }
            if (!String.IsNullOrEmpty(page.PageDataCode))
            {
                string data = GetSystemSettingFromCache(page.PageDataCode);
                if (!String.IsNullOrEmpty(data))
                {
                    page.PageData = data;
                }
            }
            // Every loaded page is marked Changed and saved even when neither cache value was
            // found, so the return value is the count of all loaded pages.
            page.SetState(ObjectStateType.Changed);
        }
        SaveObjects(entities);
        return entities.Length;
    }

    /// <summary>
    /// 获取WebApplication应用程序所关联的API
    /// </summary>
    public int SyncApiInfo(long publishTime)
    {
        List<VersionLog> logs = new List<VersionLog>();
        // Unlike the other syncs there is no Id > 0 condition; all rows of the current project
        // take part.
        var oldItems = GetObjects<Api>(obj => obj.ProjectId == ServicesContainer.ProjectId);
        Dictionary<string, Api> oldPaths = new Dictionary<string, Api>();
        foreach (Api item in oldItems)
        {
            // First row per FullName wins; duplicates are not marked and are deleted below.
            if (!oldPaths.ContainsKey(item.FullName))
            {
                oldPaths.Add(item.FullName, item);
            }
        }

        // Descriptions come from the live endpoint routes, so only endpoints that pass
        // GetApiDescriptionsFromRouting's metadata checks become rows.
        var descrptions = GetApiDescriptionsFromRouting();

        List<Api> postList = new List<Api>();
        Api api = null;
        foreach (var description in descrptions)
        {
            // Matched on the description's FullName, and the added log uses that FullName.
            if (oldPaths.ContainsKey(description.FullName))
            {
                api = oldPaths[description.FullName];
                api.SetState(ObjectStateType.Changed);
            }
            else
            {
                api = new Api();
                api.SetState(ObjectStateType.Added);
                VersionLog log = new VersionLog() { Content = "添加API:" + description.FullName, PublishTime = publishTime };
                log.SetState(ObjectStateType.Added);
                logs.Add(log);
            }

            api.ControllerTypeName = description.ControllerTypeName;
            api.DeclaringTypeName = description.DeclaringTypeName;
            api.Name = description.Name;
            api.Template = description.Template;
            api.Order = description.Order;
            api.MethodName = description.MethodName;
            api.Description = description.Description;
            api.ContentType = description.ContentType;

            api.Method = description.Method;
            api.Url = description.Url;
            api.GatewayPath = description.GatewayPath;
            api.Group = description.Group;
            api.Version = "1.0.0.0";

            api.AccessLevel = description.AccessLevel;
            api.CheckToken = description.CheckToken;
            api.CheckAuthorization = description.CheckAuthorization;
            api.CheckPermission = description.CheckPermission;
            api.LogStatus = description.LogStatus;
            api.IsAsync = description.IsAsync;
            api.IsBlock = description.IsBlock;
            api.BlockMsg = description.BlockMsg;

            // Serialized as a JSON array of name/from/not-empty/type objects. The "From" prefix is
            // stripped from the binding source, so "FromQuery" is stored as "Query", and an empty
            // source stays "". NotEmpty is stored as 1 or 0.
            List<Object> pramaItems = new List<Object>();
            foreach (IArgumentRule item in description.PramaRuleList)
            {
                pramaItems.Add(new
                {
                    Name = item.ArgumentName,
                    From = string.IsNullOrEmpty(item.ValueFrom) ? "" : item.ValueFrom.Replace("From", ""),
                    NotEmpty = item.NotEmpty ? 1 : 0,
                    Type = item.ValueType.GetValue("")
                });
            }
            api.Arguments = pramaItems.GetJsonString();
            // Encryption settings are stored as strings via ToString(true), or as an empty string
            // when the endpoint has no such attribute.
            api.RequestEncrypted = description.RequestEncrypted == null ? "" : description.RequestEncrypted.ToString(true);
            api.ResponeEncrypted = description.ResponeEncrypted == null ? "" : description.ResponeEncrypted.ToString(true);

            postList.Add(api);
        }
        List<Api> deletes = new List<Api>();
        // Stored APIs whose route is gone, plus duplicate rows, are deleted and logged.
        foreach (Api item in oldItems)
        {
            if (item.HasState(ObjectStateType.Added) == false && item.HasState(ObjectStateType.Changed) == false)
            {
                deletes.Add(item);
                VersionLog log = new VersionLog() { Content = "删除API:" + item.FullName, PublishTime = publishTime };
                log.SetState(ObjectStateType.Added);
                logs.Add(log);
            }
        }
        // Returns the number of current routes written.
        SaveObjects(postList.ToArray());
        DeleteObjects(deletes.ToArray());
        SaveObjects(logs.ToArray());
        return postList.Count();

    }

    /// <summary>
    /// 获取WebApplication应用程序所有路由实现ApiDescription
    /// </summary>
    /// <returns></returns>
    public ApiDescription[] GetApiDescriptionsFromRouting()
    {
        // Walks every endpoint the application builder has registered.
        var endpoints = WebApplication.Instance.ApplicationBuilder.GetEndpointRouting();

        List<ApiDescription> apiItems = new List<ApiDescription>();
        foreach (var endpoint in endpoints)
        {
            // Direct cast: every endpoint must be a RouteEndpoint, or this throws
            // InvalidCastException.
            RouteEndpoint ptn = (RouteEndpoint)endpoint;
            var attr_controllerRoute = ptn.Metadata.GetMetadata<ControllerRouteAttribute>();
            // An endpoint without an access level attribute is treated as OpenApi here, while
            // SyncControllers stores None for a controller without it.
            var attr_controllerApiAccessLevel = ptn.Metadata.GetMetadata<ControllerApiAccessLevelAttribute>()
                    ?? new ControllerApiAccessLevelAttribute(ApiAccessLevel.OpenApi);
            var attr_controllerAction = ptn.Metadata.GetMetadata<ControllerActionDescriptor>();
            var attr_serviceRoute = ptn.Metadata.GetMetadata<ApiServiceAttribute>();
            var attr_httpMethod = ptn.Metadata.GetMetadata<HttpMethodAttribute>();
            var attr_requestEncryptAttribute = ptn.Metadata.GetMetadata<RequestEncryptAttribute>();
            var attr_ResponeEncryptAttribute = ptn.Metadata.GetMetadata<ResponeEncryptAttribute>();

            // Only endpoints carrying a controller route, a controller action, an
            // ApiServiceAttribute and an HTTP method attribute are described; all others are
            // skipped silently.
            if (attr_controllerRoute != null
                && attr_controllerAction != null
                && attr_serviceRoute != null
                && attr_httpMethod != null)
            {
                MethodInfo method = endpoint.Metadata.GetMetadata<ControllerActionDescriptor>().MethodInfo;

                List<IArgumentRule> argItems = new List<IArgumentRule>();
                // Rules declared on the method, including inherited ones, seed the list; an
                // exception while reading them is swallowed and leaves the seed empty.
                try
                {
                    argItems.AddRange(method.GetCustomAttributes<ArgumentRuleAttribute>(true));
                }
                catch (Exception) { }
                // Each remaining parameter either adds a new rule or updates a seeded one with its
                // binding source; the lookups by name ignore case.
                var methodParams = method.GetParameters();
                for (int i = 0; i < methodParams.Length; i++)
                {
                    ParameterInfo param = methodParams[i];
                    // Parameters whose type implements IService or IFormFile are left out of the
                    // rule list.
                    if (param.ParameterType.GetInterface(typeof(IService).FullName) != null)
                    {
                        continue;
                    }
                    if (param.ParameterType.GetInterface(typeof(IFormFile).FullName) != null)
                    {
                        continue;
                    }

                    var attrs = param.GetCustomAttributes().ToArray();
                    // Parameters bound with [FromServices] are also left out.
                    bool skip = attrs.Where(p => p is FromServicesAttribute).FirstOrDefault() != null;
                    if (skip)
                    {
                        continue;
                    }
                    // The first ArgumentAttribute on the parameter is named after the parameter
                    // and added now, so the lookups below find it and set its binding source.
                    ArgumentAttribute desc = (ArgumentAttribute)attrs.Where(p => p is ArgumentAttribute).FirstOrDefault();
                    if (desc != null)
                    {
                        desc.ArgumentName = param.Name;
                        argItems.Add(desc);
                    }

                    // Sources are checked in the order Body, Form, Query, Route, Header and a
                    // later match overwrites an earlier one: a parameter with both [FromQuery] and
                    // [FromHeader] gets "FromHeader".
                    string from = "";
                    if (attrs.Where(p => p is FromBodyAttribute).FirstOrDefault() != null)
                    {
                        from = "FromBody";
                    }
                    if (attrs.Where(p => p is FromFormAttribute).FirstOrDefault() != null)
                    {
                        from = "FromForm";
                    }
                    if (attrs.Where(p => p is FromQueryAttribute).FirstOrDefault() != null)
                    {
                        from = "FromQuery";
                    }
                    if (attrs.Where(p => p is FromRouteAttribute).FirstOrDefault() != null)
                    {
                        from = "FromRoute";
                    }
                    if (attrs.Where(p => p is FromHeaderAttribute).FirstOrDefault() != null)
                    {
                        from = "FromHeader";
                    }
                    // Reference types other than string are treated as DTOs, and each writable
                    // property gets the parameter's binding source. A new rule takes the
                    // property's name and type.
                    if (param.ParameterType.IsValueType == false
                        && param.ParameterType.IsAbstract == false
                        && param.ParameterType.IsAbstract == false
                        && param.ParameterType != typeof(String))
                    {
                        // DTO
                        var properties = param.ParameterType.GetProperties();
                        // Interfaces and abstract types fail the IsAbstract test and take the
                        // simple-parameter branches; strings and value types do too.
                        for (int j = 0; j < properties.Length; j++)
                        {
                            PropertyInfo p = properties[j];
                            // Read-only properties cannot be bound and produce no rule.
                            if (p.CanWrite == false)
                            {
                                continue;
                            }
                            // A property with a matching rule gets the parameter's source. A DTO
                            // parameter without a binding attribute passes "" on, which
                            // SyncApiInfo stores as an empty From.
                            IArgumentRule rule = argItems.Where(o => o.ArgumentName.ToLower() == p.Name.ToLower()).FirstOrDefault();
                            if (rule == null)
                            {
                                argItems.Add(new ArgumentAttribute(p.Name, p.PropertyType, false)
                                {
                                    ArgumentName = p.Name,
                                    ValueFrom = from,
                                    HasDeclared = true
                                });
                            }
                            else
                            {
                                rule.ValueFrom = from;
                                rule.HasDeclared = true;
                            }
                        }
                    }
                    else if (string.IsNullOrEmpty(from) == false)
                    {
                        IArgumentRule rule = argItems.Where(p => p.ArgumentName.ToLower() == param.Name.ToLower()).FirstOrDefault();
                        if (rule == null)
                        {
                            argItems.Add(new ArgumentAttribute(param.Name, param.ParameterType, false)
                            {
                                ArgumentName = param.Name,
                                ValueFrom = from,
                                HasDeclared = true
                            });
                        }
                        else
                        {
                            rule.ValueFrom = from;
                            rule.HasDeclared = true;
                        }
                    }
                    else if (string.IsNullOrEmpty(attr_serviceRoute.Template) == false && attr_serviceRoute.Template.ToLower().Contains("{" + param.Name.ToLower() + "}"))
                    {
                        IArgumentRule rule = argItems.Where(p => p.ArgumentName.ToLower() == param.Name.ToLower()).FirstOrDefault();
                        if (rule == null)
                        {
                            argItems.Add(new ArgumentAttribute(param.Name, param.ParameterType, false)
                            {
                                ArgumentName = param.Name,
                                ValueFrom = "FromRoute",
                                HasDeclared = true
                            });
                        }
                        else
                        {
                            rule.ValueFrom = "FromRoute";
                            rule.HasDeclared = true;
                        }
                    }
                    else
                    {
                        IArgumentRule rule = argItems.Where(p => p.ArgumentName.ToLower() == param.Name.ToLower()).FirstOrDefault();
                        if (rule == null)
                        {
                            argItems.Add(new ArgumentAttribute(param.Name, param.ParameterType, false)
                            {
                                ArgumentName = param.Name,
                                ValueFrom = "FromQuery",
                                HasDeclared = true
                            });
                        }
                        else
                        {
                            rule.ValueFrom = "FromQuery";
                            rule.HasDeclared = true;
                        }
                    }
                }

                // Url is the raw pattern without its outer slashes, prefixed with "/":
                // "api/User/{id}/get" gives "/api/User/{id}/get". GatewayPath removes braces,
                // trims slashes, turns slashes into dots and lower-cases, giving "api.user..get"
                // here. Method joins the verbs, for example "GET,POST". Group lower-cases the
                // controller template, then puts in the ControllerName with its own case:
                // "api/[controller]" and "User" give "api.User".
                ApiDescription description = new ApiDescription()
                {
                    Url = "/" + ptn.RoutePattern.RawText.Trim('/'),
                    GatewayPath = Regex.Replace(ptn.RoutePattern.RawText, @"\{[^}]+\}", "").Trim('/').Replace('/', '.').ToLower(),
                    ControllerTypeName = attr_controllerAction.ControllerTypeInfo.FullName,
                    DeclaringTypeName = attr_controllerAction.MethodInfo.DeclaringType.FullName,
                    MethodName = attr_controllerAction.MethodInfo.Name,
                    Method = String.Join(',', attr_httpMethod.HttpMethods),
                    Description = attr_serviceRoute == null ? "未设置ApiServiceAttribute" : attr_serviceRoute.Description,
                    PramaRuleList = argItems.ToArray(),
                    Template = attr_httpMethod.Template,
                    ContentType = "",
                    IsAsync = false,
                    Group = attr_controllerRoute.Template.ToLower().Replace("[controller]", attr_controllerAction.ControllerName)
                                                       .Replace("[action]", "")
                                                       .Replace("/", ".").Trim('.'),
                    AccessLevel = attr_controllerApiAccessLevel.AccessLevel,
                    CheckToken = attr_serviceRoute == null ? TokenCheckType.NoCheck : attr_serviceRoute.CheckToken,
                    CheckAuthorization = attr_serviceRoute == null ? AuthorizationCheckType.NoDenied : attr_serviceRoute.CheckAuthorization,
                    CheckPermission = attr_serviceRoute == null ? PermissionCheckType.NoCheck : attr_serviceRoute.CheckPermission,
                    LogStatus = attr_serviceRoute == null ? ApiLogStatus.WithoutParameters : attr_serviceRoute.LogStatus,

                    BlockMsg = attr_serviceRoute == null ? "" : attr_serviceRoute.BlockMsg,
                    IsBlock = attr_serviceRoute == null ? false : attr_serviceRoute.IsBlock,
                    RequestEncrypted = attr_requestEncryptAttribute == null ? null : attr_requestEncryptAttribute.ToJson(),
                    ResponeEncrypted = attr_ResponeEncryptAttribute == null ? null : attr_ResponeEncryptAttribute.ToJson(),
                    Order = attr_serviceRoute == null ? 0 : attr_serviceRoute.Order,
                };
                apiItems.Add(description);
            }
        }
        return apiItems.ToArray();
    }

    /// <summary>
    /// 同步数据模型类型定义信息到数据库
    /// </summary>
    /// <param name="publishTime"></param>
    public int SyncModelSchemas(long publishTime)
    {
        List<VersionLog> logs = new List<VersionLog>();
        // Every type the type cache holds is considered, but only those with table metadata become
        // Model rows.
        var types = GetService<IMyTypeCacheService>(null).GetAll();

        Dictionary<string, Models.Model> classes = new Dictionary<string, Models.Model>();
        Dictionary<string, Models.Model> existClasses = new Dictionary<string, Models.Model>();
        List<Models.Model> deleteItems = new List<Models.Model>();
        List<Models.Model> postItems = new List<Models.Model>();

        // All rows of the current project are loaded; there is no Id > 0 condition here.
        Models.Model[] oldItems = GetObjects<Models.Model>(obj => obj.ProjectId == ServicesContainer.ProjectId);
        // The first row per FullName is kept and put straight into the save list. Duplicates and
        // nameless rows are deleted without a log.
        foreach (var item in oldItems)
        {
            // a row with no name (testing/orm saves rows of null values) matches no type: deleted with the duplicates
            if (item.FullName == null || classes.ContainsKey(item.FullName))
            {
                deleteItems.Add(item);
            }
            else
            {
                classes.Add(item.FullName, item);
                postItems.Add(item);
            }
        }


        // A kept row that no type matches stays in the save list and is also added to the deletes
        // below, so the returned count includes it.
        foreach (var type in types)
        {
            var schema = type.GetITable();
            // Types without table metadata are ignored, so their stored rows count as unmatched.
            if (schema != null)
            {
                Models.Model schemaInfo = null;
                // Matching is by the type's full name; existClasses records each match for the
                // deletion pass.
                if (classes.ContainsKey(type.Owner.FullName))
                {
                    schemaInfo = classes[type.Owner.FullName];
                    schemaInfo.SetState(ObjectStateType.Changed);
                    existClasses.Add(type.Owner.FullName, schemaInfo);
                }
                else
                {
                    schemaInfo = new Models.Model();
                    schemaInfo.SetState(ObjectStateType.Added);
                    postItems.Add(schemaInfo);
                    VersionLog log = new VersionLog() { Content = "添加Model:" + type.Owner.FullName, PublishTime = publishTime };
                    log.SetState(ObjectStateType.Added);
                    logs.Add(log);
                }
                // Flag is reset to 0 on every sync for every matched or new model.
                schemaInfo.Flag = 0;
                schemaInfo.GUID = type.Owner.GUID.ToString();
                schemaInfo.Code = type.Code;
                schemaInfo.Name = type.Owner.Name;
                schemaInfo.FullName = type.Owner.FullName;
                schemaInfo.BaseClass = type.Owner.BaseType.FullName;
                schemaInfo.Constructor = type.HasNoParametersConstructor();
                schemaInfo.IsAbstract = type.Owner.IsAbstract;
                schemaInfo.ObjectType = schema == null ? DbObjectType.Table : schema.ObjectType;
                schemaInfo.IdColumn = schema == null ? "" : schema.IdColumn;
                schemaInfo.KeyColumn = schema == null ? "" : schema.KeyColumn;
                schemaInfo.TitleColumn = schema == null ? "" : schema.TitleColumn;
                schemaInfo.ObfuscateType = schema == null ? NameObfuscateType.None : schema.ObfuscateType;

                schemaInfo.DefaultDeleteType = schema == null ? DeleteType.Physical : schema.DefaultDeleteType;
                // Table name and caption are re-read from the type on every sync.
                schemaInfo.TableName = type.GetTableName();
                schemaInfo.TableCaption = type.GetTableCaption();
                // The assembly's display name starts with its simple name before the first comma,
                // for example "Torlador.Melbetro.ORM, Version=..." gives "Torlador.Melbetro.ORM".
                schemaInfo.AssemblyName = type.Owner.Assembly.FullName.Split(',')[0];
                schemaInfo.AssemblyFullName = type.Owner.Assembly.FullName;
            }
        }

        // Kept rows whose type no longer exists or has no table metadata are deleted and logged.
        // Nameless rows are skipped here because the first pass already queued them for deletion.
        foreach (Models.Model item in oldItems)
        {
            if (item.FullName != null && existClasses.ContainsKey(item.FullName) == false)
            {
                deleteItems.Add(item);
                VersionLog log = new VersionLog() { Content = "删除Model:" + item.FullName, PublishTime = publishTime };
                log.SetState(ObjectStateType.Added);
                logs.Add(log);
            }
        }

        // Returns the size of the save list, which includes kept rows that are also being deleted.
        SaveObjects(postItems.ToArray());
        DeleteObjects(deleteItems.ToArray());
        SaveObjects(logs.ToArray());
        return postItems.Count;
    }

    /// <summary>
    /// 同步数据模型关联的前端页面
    /// </summary>
    /// <param name="publishTime"></param>
    public int SyncModelPages(long publishTime)
    {
        List<VersionLog> logs = new List<VersionLog>();

        // All model pages of the current project are loaded; none are ever deleted by this method.
        var oldItems = GetObjects<ModelPage>(obj => obj.ProjectId == ServicesContainer.ProjectId);
        List<ModelPage> posts = new List<ModelPage>();
        Dictionary<string, ModelPage> oldClasses = new Dictionary<string, ModelPage>();
        // Holds the rows stored with ModelTypeNotFound already true, so a match below can tell
        // whether the flag needs clearing in the database.
        HashSet<ModelPage> storedNotFound = new HashSet<ModelPage>();
        foreach (ModelPage item in oldItems)
        {
            // The key joins ModelType, BaseClass and ControllerType with colons, for example
            // "A.Order:Base:A.OrderController"; only the first row per key is indexed, and
            // duplicates are neither saved nor deleted.
            if (!oldClasses.ContainsKey(item.ModelType + ":" + item.BaseClass + ":" + item.ControllerType))
            {
                oldClasses.Add(item.ModelType + ":" + item.BaseClass + ":" + item.ControllerType, item);
                if (item.ModelTypeNotFound) storedNotFound.Add(item);
                //  此处设置为true，表示当前在数据库中的实体类型定义
                item.ModelTypeNotFound = true;
                // Every indexed row starts marked Changed in the save list, so rows that nothing
                // matches are saved with ModelTypeNotFound true.
                item.SetState(ObjectStateType.Changed);
                posts.Add(item);
            }
        }

        var types = GetService<IMyTypeCacheService>(null).GetAll();
        foreach (var type in types)
        {
            // Only ModelPageAttribute declared directly on the type is read (inherit false); one
            // type may declare several pages.
            ModelPageAttribute[] attrs = type.Owner.GetCustomAttributes<ModelPageAttribute>(false);
            if (attrs.Length == 0)
            {
                continue;
            }
            foreach (var attr in attrs)
            {
                Type[] controllerTypes = null;
                Boolean inherit = false;
                // An abstract controller type stands for its stored subclasses: Controller rows
                // whose BaseClass equals its full name. Since BaseClass holds only the direct base
                // type, deeper descendants are not found. This query has no ProjectId condition.
                if (attr.ControllerType.IsAbstract)
                {
                    inherit = true;
                    var controllers = GetObjects<Models.Controller>(p => p.BaseClass == attr.ControllerType.FullName);
                    if (controllers != null && controllers.Length > 0)
                    {
                        List<Type> cts = new List<Type>();
                        foreach (Models.Controller controller in controllers)
                        {
                            // Stored controllers whose type cannot be resolved are dropped; if
                            // none resolve, the loop below runs over an empty array.
                            Type controllerType = ServicesContainer.FindTypeInGlobal(controller.FullName);
                            if (controllerType != null)
                            {
                                cts.Add(controllerType);
                            }
                        }
                        controllerTypes = cts.ToArray();
                    }
                }
                else
                {
                    // A concrete controller type yields exactly one page candidate and is not
                    // marked inherited.
                    inherit = false;
                    controllerTypes = new Type[] { attr.ControllerType };
                }

                foreach (Type controllerType in controllerTypes ?? Type.EmptyTypes)
                {
                    // The lookup key is built the same way as in the indexing loop, so a page
                    // matches only when model, base class and controller all agree.
                    if (oldClasses.ContainsKey(type.Owner.FullName + ":" + attr.BaseClass + ":" + controllerType.FullName))
                    {
                        var currentClass = oldClasses[type.Owner.FullName + ":" + attr.BaseClass + ":" + controllerType.FullName];
                        currentClass.ModelTypeNotFound = false;
                        // A matched page that already has a controller is dropped from the save
                        // list and keeps its stored values, unless it was stored as not found: it is
                        // saved with the flag cleared.
                        if (string.IsNullOrEmpty(currentClass.ControllerType))
                        {
                            currentClass.ControllerType = controllerType?.FullName;
                            currentClass.AutoCodingEnabled = controllerType == null ? false : true;
                            currentClass.Inherited = inherit;
                            currentClass.SetState(ObjectStateType.Changed);
                        }
                        else if (!storedNotFound.Contains(currentClass))
                        {
                            currentClass.SetState(ObjectStateType.None);
                            posts.Remove(currentClass);
                        }
                    }
                    else
                    {
                        // New pages are not added to the index, so two attributes that produce the
                        // same key in one run each create a new row.
                        ModelPage page = new ModelPage()
                        {
                            // the page number is the model's type code (BizController's pageNO, "类型代码"); the page
                            // class is the one Content/pages/Page{PageNO}.js defines
                            PageNO = type.Code,
                            PageClassName = $"Torlador.{WebApplication.Instance.SysCode.Trim().ToLower()}.pages.Page{type.Code}",
                            Name = attr.Name,
                            ModelType = type.Owner.FullName,
                            ModelTypeNotFound = false,
                            BaseClass = attr.BaseClass,
                            Description = "",
                            Enable = true,
                            ObfuscateType = controllerType == null ? NameObfuscateType.Uppercase : controllerType.GetCustomAttribute<NameObfuscateAttribute>() == null ? NameObfuscateType.Uppercase : controllerType.GetCustomAttribute<NameObfuscateAttribute>().ObfuscateType,
                            ControllerType = controllerType?.FullName,
                            AutoCodingEnabled = controllerType == null ? false : true,
                            Inherited = inherit
                        };
                        page.SetState(ObjectStateType.Added);
                        posts.Add(page);
                        // Only additions are logged; pages left with ModelTypeNotFound true get no
                        // log.
                        VersionLog log = new VersionLog() { Content = "添加ModelPage:" + type.Owner.FullName + ":" + attr.BaseClass, PublishTime = publishTime };
                        log.SetState(ObjectStateType.Added);
                        logs.Add(log);
                    }
                }
            }
        }

        // Returns the number of pages written: new pages, unmatched stored pages flagged not
        // found, and matched pages that needed an update.
        SaveObjects(posts.ToArray());
        SaveObjects(logs.ToArray());
        return posts.Count;
    }

    /// <summary>
    /// 获取实体页面描述信息，通过页面编号
    /// </summary>
    /// <param name="pageNO"></param>
    /// <returns></returns>
    public ModelPage GetModelPage(string pageNO)
    {
        // Matches on PageNO alone, with no project condition; SyncModelPages sets PageNO to the
        // model's type code.
        return GetObject<ModelPage>(p => p.PageNO == pageNO);
    }

    /// <summary>
    /// 更新AppSerting.json配置
    /// </summary>
    /// <param name="setting"></param>
    public void UpdateAppSetting(JsonObject setting)
    {
        // Passes the setting straight to WebApplication.UpdateAppSetting; this service keeps no
        // copy.
        WebApplication.UpdateAppSetting(setting);
    }

    /// <summary>
    /// Builds a fresh descriptor on each call, so AppId is a new GUID every time. The version is
    /// read from the cross-application cache key "obroren_version". The host comes from the
    /// "Developer:ObrorenHost" app setting, and the gateway is SmartApp in development and Public
    /// otherwise.
    /// </summary>
    public IObrorenWebApp GetWebApp(string domainName)
    {
        var obrorenVersion = WebApplication.GetDataFromCache<string>(WebApplication.Instance.CrossApplicationCacheChannelName, "obroren_version");
        return new ObrorenWebApp()
        {
            AppId = Guid.NewGuid().ToString(),
            BindDomainName = domainName,
            Authorization = "",
            LogoUrl = "http://www.app-portal.example/resources/svg/logo_red.svg",
            ObrorenHost = WebApplication.GetAppSettings()["Developer:ObrorenHost"],
            ObrorenEdition = ObrorenEdition.Diamond,
            ObrorenVersion = obrorenVersion,
            GatewayType = WebApplication.Instance.IsDevelopment() ? ApiGatewayType.SmartApp : ApiGatewayType.Public
        };
    }

    /// <summary>
    /// Each call builds a new ClientAppOwner with only CompanyName set, to a fixed value.
    /// </summary>
    public IClientAppOwner GetClientAppOwner(string merchKey)
    {
        return new ClientAppOwner()
        {
            CompanyName = "示例科技有限公司"
        };
    }
}
