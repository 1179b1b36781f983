/*
 * Exposes developer and administration endpoints on the web host: a probe that echoes request
 * parameters, a startup status page, runtime switching of log levels, and read-only views of type
 * schemas, enums, registered services, sessions, routes and monitor tables. Most list endpoints
 * share one paging shape: they take a DataTable, convert one page of it with ToJsonList, and
 * report total, pagecount, pageindex and pagesize in a JsonObject. The protected InitialDatabase
 * and UpdateDatabase helpers resolve a virtual path to a model assembly file and pass it to
 * MyType.InitialDb. They write any failure to the response through HttpContextExtend.ResponseMsg
 * instead of throwing. State is read from, and in ClearCache dropped from, static containers such
 * as MyType, SchemasContainer, SessionContainer, ServicesContainer and WebApplication.
 */
using System;
using System.Linq;
using Torlador.Melbetro;
using Torlador.Melbetro.Web;
using System.Security.Cryptography;
using Torlador.Melbetro.Web.Service;
using Microsoft.CSharp;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using System.Text;
using System.Web.Routing;
using System.Collections.Generic;
namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// 该控制器用于处理与系统级管理相关的任务。
    /// </summary>
    public class DeveloperController : BaseHttpHandler
    {
        /// <summary>
        /// 试用用途
        /// </summary>
        [ApiService("服务探测,返回请求参数", false, ServiceAccessLevel.Public, true)]
        public object Index()
        {
            // Echoes the incoming request parameters back as JSON, so a caller can see how the
            // handler received them.
            return this.Context.Request.GetPramaJson(true);
        }
        /// <summary>
        /// 系统启动页
        /// </summary>
        [ApiService("系统启动", false, ServiceAccessLevel.Public, true)]
        public void Startup()
        {
            // A url query value makes this endpoint redirect instead of rendering the page, but
            // only when IsLocalUrl accepts it; a missing or rejected value falls through to the
            // status page.
            var url = Context.Request.QueryString["url"];
            if (!string.IsNullOrEmpty(url) && IsLocalUrl(url))
            {
                Context.Response.Redirect(url);
                // Returning right after Redirect keeps the status page markup from being built and
                // written after the redirect.
                return;
            }

            // The page is assembled as one HTML string in display order: title with the system
            // name, a running notice, the login link, the three cache provider names, license
            // information, then any startup errors and a footer.
            var html = new StringBuilder();
            html.Append("<div style = \"overflow:hidden; text-align: center;position:absolute;top:0px;left:0px;right:0px;bottom:0px; width:100%;height:100%;background-color:#2C3E50;\">");
            html.Append("<h1 style = \"text -align:center;margin-top:10%\" ><i> Torlador <span style = \"color:red\" > " + WebApplication.Instance.SysTitle + " </span> System </i> </h1>");
            html.Append("<h2 style = \"text -align:center;margin-top:-25px; margin-left:250px;\"><span style = \"text-align:center;opacity:0.5;font-size:50%;\"> All services are<span style= \"color:red\" > running...</span ></span ></h2>");
            html.Append("<h2 style= \"text -align:center;margin-top:5%;\"><span style=\"color:red\"><a href= \"" + WebApplication.Instance.LoginUrl + "\"> Login </a></span> </h2>");

            html.Append("<div style= \"text-align:left;font-size:70%;width:70%;margin:auto;\">");
            html.Append("<div style= \"width:100%;text-align:left;margin-top:10%;\">SessionCacheProvider:<span style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.SessionCacheProvider + "</span> </div>");
            html.Append("<div style= \"width:100%;text-align:left;\">SchemaCacheProvider:<span style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.SchemaCacheProvider + "</span> </div>");
            html.Append("<div style= \"width:100%;text-align:left;\">CacheProvider:<span style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.CacheProvider + "</span> </div>");
            // When ServicesContainer.ExpireAt is null or empty, the registration message is shown
            // in the license line instead.
            html.Append("<div style= \"width:100%;text-align:left;\">License Expire At:<span style=\"color:red;font-size:70%;\">" + (string.IsNullOrEmpty(ServicesContainer.ExpireAt) ? ServicesContainer.RegistMessage : ServicesContainer.ExpireAt) + "</span> </div>");
            html.Append("</div>");

            html.Append("<br>");
            // The error block appears only when WebApplication reports that startup did not
            // succeed, with one line per entry in Errors.
            if (!WebApplication.Instance.Success)
            {
                html.Append("<span style=\"text-align:center;font-size:80%;\">启动时发生错误：</span><br>");
                foreach (string err in WebApplication.Instance.Errors)
                {
                    html.Append("<span style = \"text-align:center;font-size:70%;\">" + err + "</span><br>");
                }
            }
            html.Append("<h4 style= \"text -align:center;position: absolute;left:0px;right:0px; bottom:10px;opacity:0.6;\"><span style= \"color:red\"> Power </span> by vendor.example & All copyright reserved<span style= \"color:red\">©</span > " + DateTime.Now.Year + " Example Software Co.,Ltd.</h4>");
            html.Append("</ div >");
            // The finished markup is written through ResponseMsg with the title 启动.
            HttpContextExtend.ResponseMsg(Context, "启动", html.ToString());
        }

        /// <summary>
        /// 判断跳转地址是否属于本站
        /// </summary>
        /// <param name="url">跳转地址</param>
        private bool IsLocalUrl(string url)
        {
            // Protocol-relative forms such as "//other.host/x" and the backslash variants are
            // rejected first, because the single-slash check below would otherwise accept them as
            // site paths.
            if (url.StartsWith("//") || url.StartsWith("\\") || url.StartsWith("/\\"))
            {
                return false;
            }
            // A leading "/" or "~/" is taken as a path on this site, so "/home/index" returns
            // true.
            if (url.StartsWith("/") || url.StartsWith("~/"))
            {
                return true;
            }
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Context.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }
            // Anything left is treated as a relative path only if it has no colon and no
            // backslash, so "page.html" returns true.
            return url.IndexOf(':') < 0 && url.IndexOf('\\') < 0;
        }

        /// <summary>
        /// 初始化数据存储
        /// </summary>
        /// <param name="dllpath">动态链接库路径</param>
        /// <param name="assemblyName">动态链接库名称</param>
        protected void InitialDatabase(string dllpath, string assemblyName, bool drop = false)
        {
            // dllpath is a virtual path resolved against the site root through
            // HttpContext.Current, so this helper depends on a live request.
            string dllPath = System.Web.HttpContext.Current.Server.MapPath(dllpath);
            if (System.IO.File.Exists(dllPath))
            {
                try
                {
                    // Any exception from loading the assembly or setting up its storage is caught
                    // here and written to the response with its full text rather than propagated.
                    MyType.InitialDb(assemblyName, dllPath);
                }
                catch (System.Exception err)
                {
                    HttpContextExtend.ResponseMsg(Context, "初始化数据库", err.ToString());
                }
            }
            else
            {
                // When the file is missing, the message joins the request's name query value with
                // the resolved physical path shown in red.
                HttpContextExtend.ResponseMsg(Context, "初始化数据库", Context.Request.QueryString["name"] + "dll文件不存在，" + "<span style=\"color:red;\">" + dllPath + "</span>");
            }
        }

        /// <summary>
        /// 更新版本时的升级数据存储
        /// </summary>
        /// <param name="dllpath">动态链接库路径</param>
        /// <param name="assemblyName">动态链接库名称</param>
        protected void UpdateDatabase(string dllpath, string assemblyName, TableExistOperationType operationType = TableExistOperationType.Alter)
        {
            string dllPath = System.Web.HttpContext.Current.Server.MapPath(dllpath);
            if (System.IO.File.Exists(dllPath))
            {
                try
                {
                    // Unlike InitialDatabase, this passes operationType, Alter by default,
                    // together with an empty string to InitialDb, so storage that already exists
                    // is handled according to that option.
                    MyType.InitialDb(assemblyName, dllPath, operationType, "");
                }
                catch (System.Exception err)
                {
                    HttpContextExtend.ResponseMsg(Context, "更新数据库", err.ToString());
                }
            }
            else
            {
                // Same missing-file report as InitialDatabase, under the title 更新数据库.
                HttpContextExtend.ResponseMsg(Context, "更新数据库", Context.Request.QueryString["name"] + "dll文件不存在，" + "<span style=\"color:red;\">" + dllPath + "</span>");
            }
        }

        /// <summary>
        /// 设置日志权限
        /// </summary>
        /// <param name="logLevel">日志等级</param>
        /// <param name="enable">启动</param>
        [PramaRule("logLevel", "日志级别【logLevel】", 1, 50, true, "", FilterLevel.None)]
        [PramaRule("enable", "启动【enable】", 1, 5, true, "", FilterLevel.None)]
        [ApiService("启动或关闭指定级别日志(系统重启后失效)", true, ServiceAccessLevel.Public, true)]
        public object SetLogLevel([Prama.Service]ILogService logService, LogLevelTypes logLevel, bool enable)
        {
            // LogLevelTypes is treated as a set of bit flags: enabling ORs the given bits in,
            // disabling clears them with AND NOT, and all other levels stay as they were; for
            // example a current value of 0b0101 with logLevel 0b0100 and enable false leaves
            // 0b0001.
            if (enable)
            {
                logService.LogLevel = logService.LogLevel | logLevel;
            }
            else
            {
                logService.LogLevel = logService.LogLevel & ~logLevel;
            }
            // Returns the combined level after the change, so the caller sees every level that is
            // now switched on.
            return logService.LogLevel;
        }

        /// <summary>
        /// 设置日志权限
        /// </summary>
        /// <param name="logLevel">日志等级</param>
        /// <param name="enable">启动</param>
        [PramaRule("logLevel", "日志级别【logLevel】", 1, 50, true, "", FilterLevel.None)]
        [PramaRule("enable", "启动【enable】", 1, 50, true, "", FilterLevel.None)]
        [ApiService("启动或关闭指定级别UI日志(系统重启后失效)", true, ServiceAccessLevel.Public, true)]
        public object SetUILogLevel([Prama.Service]Torlador.Melbetro.Web.Log.IUILogService logService, Torlador.Melbetro.Web.Log.UILogLevelTypes logLevel, bool enable)
        {
            // Same bit arithmetic as SetLogLevel, applied to the UI log service and its
            // UILogLevelTypes flags.
            if (enable)
            {
                logService.LogLevel = logService.LogLevel | logLevel;
            }
            else
            {
                logService.LogLevel = logService.LogLevel & ~logLevel;
            }
            return logService.LogLevel;
        }

        /// <summary>
        /// 获取类模型结构
        /// </summary>
        /// <param name="modelType">类型名【modelType】</param>
        [PramaRule("modelType", "类型名【modelType】", 5, 100, true, "", FilterLevel.None)]
        [ApiService("获取类模型结构", false, ServiceAccessLevel.Public, true)]
        public object GetSchema(string modelType)
        {
            // value stays null unless a schema is produced; each failing step is reported through
            // SubmitError with its own error code and the type name.
            JsonObject value = null;
            IMyType type = null;
            try
            {
                // An exception from the lookup is reported as W2006 together with the exception
                // text.
                type = MyType.GetType(modelType, true);
            }
            catch (System.Exception err)
            {
                ExtendMethods.SubmitError(ErrorCodes.W2006, new string[] { modelType, err.ToString() });
            }
            // A type that is still null at this point, whether the lookup threw or found nothing,
            // is reported as W1002.
            if (type == null)
            {
                ExtendMethods.SubmitError(ErrorCodes.W1002, new string[] { modelType });
            }
            // Schema building is guarded separately so that it runs only when a type was actually
            // resolved.
            if (type != null)
            {
                try
                {
                    // The schema is read for the resolved type's Owner; an exception while
                    // building it is reported as W2007 with the exception text.
                    value = SchemasContainer.GetSchemaInfo(type.Owner, 80);
                }
                catch (System.Exception err)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W2007, new string[] { modelType, err.ToString() });
                }
            }
            return value;
        }

        /// <summary>
        /// 获取枚举结构
        /// </summary>
        /// <param name="enumType">类型名</param>
        [PramaRule("enumType", "类型名", 5, 100, true, "", FilterLevel.None)]
        [ApiService("获取枚举结构", false, ServiceAccessLevel.Public, true)]
        public object GetEnum(string enumType)
        {
            return SchemasContainer.GetEnumInfo(enumType);
        }

        /// <summary>
        /// 获取类模型列表
        ///  <param name="pageIndex">分页页码</param>
        /// <param name="pageSize">分页大小</param> 
        /// </summary>
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService("获取类模型列表", false, ServiceAccessLevel.Public, true)]
        public object GetSchemaList(int pageIndex = 0, int pageSize = 100)
        {
            var rlt = new JsonObject();
            var typeCacheService = this.GetService<IMyTypeCacheService>("", MyTypeCacheService.Default);
            // The monitor result is cast to dynamic and its runtime type is checked: only a
            // DataTable fills the response, and any other result returns an empty JsonObject.
            var d = ((dynamic)typeCacheService.GetMonitorInfo());
            if (d is System.Data.DataTable)
            {
                System.Data.DataTable table = (System.Data.DataTable)d;
                // ToJsonList selects the requested page of rows, while total below counts every
                // row in the table, not only those on the page.
                rlt.Add("rows", table.ToJsonList(pageIndex: pageIndex, pageSize: pageSize).ToArray());
                rlt.Set("total", table.Rows.Count);
                // pagecount is a ceiling division: 250 rows with pageSize 100 gives 2 + 1 = 3,
                // while 200 rows gives exactly 2. The PramaRule on pageSize sets a minimum of 1,
                // which keeps the division defined.
                rlt.Set("pagecount", table.Rows.Count / pageSize + (table.Rows.Count % pageSize == 0 ? 0 : 1));
                rlt.Set("pageindex", pageIndex);
                rlt.Set("pagesize", pageSize);
            }
            return rlt;
        }

        #region 开发

        /// <summary>
        /// 获取所有Type，为了避免动态增加了Schema无法跟踪，调用此方法即可获取所有当前的TypeSchema监控信息。
        /// </summary>
        [ApiService("获取所有Type", false, ServiceAccessLevel.Public, true)]
        public object GetAllMyTypes()
        {
            // Returns only the full name of each registered type's Owner, in the order GetAll
            // yields them, so schemas added at run time show up as well.
            var ts = MyType.GetAll();
            var ls = new List<string>();
            foreach (var t in ts)
            {
                ls.Add(t.Owner.FullName);
            }
            return ls.ToArray();
        }

        /// <summary>
        /// 检查表结构和类型结构是否一致
        /// </summary>
        [ApiService("检查表结构和类型结构是否一致", false, ServiceAccessLevel.Public, true)]
        public object CheckDbSchema()
        {
            // Each registered type's table schema is passed to SynchroDbSchema on the database
            // session in turn; the endpoint itself always returns null.
            var dbSession = this.GetService<IDBSession>("", null);
            var ts = MyType.GetAll();
            foreach (var t in ts)
            {
                dbSession.SynchroDbSchema(t.GetTableSchema(false));
            }
            return null;
        }

        /// <summary>
        /// 获取特定Type
        /// </summary>
        [PramaRule("modelType", "类型名【modelType】", 5, 100, true, "", FilterLevel.None)]
        [ApiService("获取Type", false, ServiceAccessLevel.Public, true)]
        public object GetMyType()
        {
            // modelType is read through the handler's indexer rather than taken as a method
            // parameter.
            var modelType = this["modelType"].ToString();
            var t = MyType.GetType(modelType, true);
            // The DataResult carries whether a type was found, plus either its full name or a
            // 未获取到类型 message that includes the requested name.
            return new DataResult(t != null, t == null ? "未获取到类型：" + modelType : t.Owner.FullName);
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        [ApiService("清除缓存", true, ServiceAccessLevel.Public, true)]
        public object ClearCache(string modelType)
        {
            // Drops, in this order, the type cache, every session, the schema cache and the
            // application's global cache; anything held only in these caches has to be rebuilt on
            // later requests.
            MyType.ClearCache();
            SessionContainer.RemoveAll();
            SchemasContainer.RemoveAll();
            WebApplication.ClearGlobalCache();
            return new { };
        }

        /// <summary>
        /// 获取路由表信息
        /// </summary>
        [ApiService("获取系统API路由信息", false, ServiceAccessLevel.Public, true)]
        public object GetRouteTable()
        {
            var result = new List<object>();
            // Walks the global routing table, skipping entries that are not Route instances or
            // that have no Url template.
            foreach (var o in System.Web.Routing.RouteTable.Routes)
            {
                var r = o as System.Web.Routing.Route;
                if (r == null || r.Url == null)
                    continue;
                // The part of the template before {action} becomes realurl, and its id uses dots
                // for slashes: "api/perm/{action}" gives realurl "api/perm/" and id "api.perm". A
                // template without {action} is used whole.
                var actionIndex = r.Url.IndexOf("{action}");
                string strurl = actionIndex < 0 ? r.Url : r.Url.Substring(0, actionIndex);
                result.Add(new
                {
                    id = strurl.Trim('/').Replace('/', '.'),
                    url = r.Url,
                    realurl = strurl,
                    handler = r.RouteHandler.ToString()
                });
            }
            return result;
        }

        /// <summary>
        /// 获取系统已注册Services
        ///  <param name="pageIndex">分页页码</param>
        /// <param name="pageSize">分页大小</param> 
        /// </summary>
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService("获取系统已注册Service信息", false, ServiceAccessLevel.Public, true)]
        public object GetServiceList(int pageIndex = 0, int pageSize = 100)
        {
            var rlt = new JsonObject();
            // Same paging and pagecount rule as GetSchemaList, applied to the service container's
            // monitor table.
            var d = ServicesContainer.GetMonitorInfo();
            rlt.Add("rows", d.ToJsonList(pageIndex: pageIndex, pageSize: pageSize).ToArray());
            rlt.Set("total", d.Rows.Count);
            rlt.Set("pagecount", d.Rows.Count / pageSize + (d.Rows.Count % pageSize == 0 ? 0 : 1));
            rlt.Set("pageindex", pageIndex);
            rlt.Set("pagesize", pageSize);
            return rlt;
        }

        /// <summary>
        /// 获取系统Session
        ///  <param name="pageIndex">分页页码</param>
        /// <param name="pageSize">分页大小</param> 
        /// </summary>
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService("获取系统Session信息", true, ServiceAccessLevel.Public, true)]
        public object GetSessionList(int pageIndex = 0, int pageSize = 100)
        {
            var rlt = new JsonObject();
            // Returns all session monitor entries as one array, reporting its length as total,
            // pagecount and pagesize, with pageindex fixed at 0.
            var d = SessionContainer.GetMonitorInfo();
            rlt.Add("rows", d.ToArray());
            rlt.Set("total", d.Length);
            rlt.Set("pagecount", d.Length);
            rlt.Set("pageindex", 0);
            rlt.Set("pagesize", d.Length);
            return rlt;
        }

        /// <summary>
        /// 获取系统监控信息
        ///  <param name="type">监控数据类型</param> 
        ///  <param name="pageIndex">分页页码</param>
        /// <param name="pageSize">分页大小</param> 
        /// </summary>
        [PramaRule("type", "监控数据类型", 3, 100, true, "", FilterLevel.None)]
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService("获取系统监控信息", false, ServiceAccessLevel.Public, true)]
        public object GetSysMonitor(SysMonitorDataType type, int pageIndex = 0, int pageSize = 100)
        {
            System.Data.DataTable d = null;
            var rlt = new JsonObject();
            // type selects which monitor table to read; any value not matched below leaves d null,
            // so an empty JsonObject is returned.
            switch (type)
            {
                case SysMonitorDataType.ErrorCode: d = SysMonitor.GetErrorCodesInfo(); break;
                case SysMonitorDataType.Services: d = SysMonitor.GetServicesInfo(); break;
                case SysMonitorDataType.Session: d = SessionContainer.GetSessionInfo(); break;
            }
            if (d != null)
            {
                rlt.Add("rows", d.ToJsonList(pageIndex: pageIndex, pageSize: pageSize).ToArray());
                rlt.Set("total", d.Rows.Count);
                // Same ceiling division as in the other list endpoints, so 101 rows with pageSize
                // 100 gives 2 pages.
                rlt.Set("pagecount", d.Rows.Count / pageSize + (d.Rows.Count % pageSize == 0 ? 0 : 1));
                rlt.Set("pageindex", pageIndex);
                rlt.Set("pagesize", pageSize);
            }
            return rlt;
        }


        #endregion
    }
}
