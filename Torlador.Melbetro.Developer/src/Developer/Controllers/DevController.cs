/*
 * Developer-facing endpoints for probing and inspecting the running service: a startup status
 * page, runtime log-level switching, log and schema queries, enum and type lookups, cache
 * clearing, route listing and paged monitor tables. Most actions read inputs through typed
 * parameters or through the controller indexer and request helpers, and return a JSON-like object
 * or anonymous value. Several list actions share one paging shape: rows from a DataTable paged by
 * ToJsonList, plus total, pagecount, pageindex and pagesize. Database work goes through the
 * session taken from the global configuration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Routing;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Conditions;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 开发框架控制器
    /// </summary>
    public sealed class DevController : BaseController
    {
        #region Implements Overrides
        /// <summary>
        /// Data access in this controller uses the session held by the global configuration, cast
        /// to IDBSession; the cast throws at runtime if the configured object is of another type.
        /// </summary>
        public override IDBSession DbSession
        {
            get
            {
                return (IDBSession)Config.GetConfig().DbSession;
            }
        }

        /// <summary>
        /// 服务探测，返回请求参数
        /// </summary>
        [ApiService("服务探测,返回请求参数")]
        public override dynamic Index()
        {
            // Echoes the request's parameters back as JSON, so a caller can check that routing and
            // parameter parsing reach this controller.
            return Context.Request.GetPramaJson();
        }
        /// <summary>
        /// 状态检测(表示服务已经启动，不进行数据库连接和其他IO操作）
        /// </summary>
        [ApiService("系统启动")]
        public void Startup()
        {
            // An optional url query value turns this endpoint into a redirect, but only when
            // IsLocalUrl accepts it; otherwise the status page below is rendered.
            var url = Context.Request.QueryString["url"];
            if (!string.IsNullOrEmpty(url) && IsLocalUrl(url))
            {
                Context.Response.Redirect(url);
                // Return right after redirecting so no page body is written after the redirect.
                return;
            }
            StringBuilder sb = new StringBuilder();
            // The page is plain concatenated HTML; system title, login URL and cache provider
            // names come from the application instance.
            sb.Append("<div style = \"overflow:hidden; text-align: center;position:absolute;top:0px;left:0px;right:0px;bottom:0px; width:100%;height:100%;background-color:#2C3E50;\">");
            sb.Append("<h1 style = \"text -align:center;margin-top:10%\" ><i> Torlador <span style = \"color:red\" > " + WebApplication.Instance.SysTitle + " </span> System </i> </h1>");
            sb.Append("<h2 style = \"text -align:center;margin-top:-25px; margin-left:250px;\"><span style = \"text-align:center;opacity:0.5;font-size:50%;\"> All services are<span style= \"color:red\" > running...</span ></span ></h2>");
            sb.Append("<h2 style= \"text -align:center;margin-top:5%;\"><span style=\"color:red\"><a href= \"" + WebApplication.Instance.LoginUrl + "\"> Login </a></span> </h2>");
            sb.Append("<div style= \"text-align:left;font-size:70%;width:70%;margin:auto;\">");
            sb.Append("<div style= \"width:100%;text-align:left;margin-top:10%;\">SessionCacheProvider:<span style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.SessionCacheProvider+ "</span> </div>");
            sb.Append("<div style= \"width:100%;text-align:left;\">SchemaCacheProvider:<span style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.SchemaCacheProvider + "</span> </div>");
            sb.Append("<div style= \"width:100%;text-align:left;\">CacheProvider:<span style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.CacheProvider + "</span> </div>");
            // Shows the licence expiry when one is set; when ExpireAt is null or empty, the
            // registration message is shown in its place.
            sb.Append("<div style= \"width:100%;text-align:left;\">License Expire At:<span style=\"color:red;font-size:70%;\">" + (string.IsNullOrEmpty(ServicesContainer.ExpireAt) ? ServicesContainer.RegistMessage : ServicesContainer.ExpireAt) + "</span> </div>");

            sb.Append("</div>");
            sb.Append("<br>");
            // Startup errors collected by the application are listed, one per line, only when
            // startup did not succeed.
            if (!WebApplication.Instance.Success)
            {
                sb.Append("<span style=\"text-align:center;font-size:80%;\">启动时发生错误：</span><br>");
                foreach (String err in WebApplication.Instance.Errors)
                {
                    sb.Append("<span style = \"text-align:center;font-size:70%;\">" + err + "</span><br>");
                }
            }
            sb.Append("<h4 style= \"text -align:center;position: absolute;left:0px;right:0px; bottom:10px;opacity:0.6;\"><span style= \"color:red\"> Power </span> by vendor.example & All copyright reserved<span style= \"color:red\">©</span > " + DateTime.Now.Year + " Example Software Co.,Ltd.</h4>");
            sb.Append("</ div >");
            // The assembled HTML is sent through ResponseMsg; the method itself returns nothing.
            Context.ResponseMsg("启动", sb.ToString());
        }

        private bool IsLocalUrl(string url)
        {
            string value = url.Trim();
            if (value.Length == 0 || value.StartsWith("//") || value.StartsWith("\\") || value.StartsWith("/\\"))
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
            {
                return false;
            }
            // Relative references are accepted as-is, since they resolve against the current host.
            if (!uri.IsAbsoluteUri)
            {
                return true;
            }
            Uri current = Context.Request.Url;
            // Absolute URLs must use http or https and name the same host as the current request;
            // if the request URL is null, they are rejected.
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && current != null
                && string.Equals(uri.Host, current.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 启用/禁用某级别日志
        /// </summary>
        /// <param name="logLevel"></param>
        /// <param name="enable"></param>
        [PramaRule("logLevel", "日志级别【logLevel】", 1, 50)]
        [PramaRule("enable", "启动【enable】", 1, 5)]
        [ApiService("启动或关闭指定级别日志(系统重启后失效)", true)]
        public dynamic SetLogLevel([Service]ILogService logService, LogLevelTypes logLevel, bool enable)
        {
            // logLevel is combined bitwise, so it acts as a flag set: with current flags 0b0101,
            // enabling 0b0010 gives 0b0111, and disabling 0b0100 gives 0b0001.
            if (enable)
            {
                logService.LogLevel = logService.LogLevel | logLevel;
            }
            else
            {
                logService.LogLevel = logService.LogLevel & ~logLevel;
            }
            // Returns the resulting combined level so the caller sees the effective setting.
            return logService.LogLevel;
        }
        /// <summary>
        /// 查询系统日志数据列表
        /// </summary>
        [PramaRule("modeltype", "modeltype", 0, 1000)]
        [PramaRule("pagesize", "pagesize", 0, 500, false, "")]
        [PramaRule("pageindex", "pageindex", 0, 10000, false, "")]
        [PramaRule("where", "where", typeof(JsonObject[]), false, null)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false, null)]
        [ApiService("获取系统日志列表数据", true, false)]
        public dynamic GetSysLogList()
        {
            // Defaults of 100 rows per page and page 0 apply when pagesize or pageindex are
            // absent.
            int size = 100;
            int index = 0;
            string modleType = this["modelType"].ToString();
            PramaValue prama = this["pagesize"];
            if (prama.Exist)
            {
                // int.TryParse writes 0 on failure, so a non-numeric pagesize yields a size of 0
                // rather than keeping the default.
                int.TryParse(prama.ToString(), out size);
            }
            prama = this["pageindex"];
            if (prama.Exist)
            {
                int.TryParse(prama.ToString(), out index);
            }
            JsonObject result = null;
            IMyType type = null;
            // The model type resolves the schema used to translate the where and sort JSON into
            // conditions; an unknown name is logged as W1002 and an empty object is returned.
            type = MyType.GetType(modleType, true);
            if (type == null)
            {
                this.LogError(ResultCode.W1002, modleType);
                return new { };
            }
            JsonObject[] whereJson = Context.Request.GetPramaValue<JsonObject[]>("where");
            JsonObject[] sortJson = Context.Request.GetPramaValue<JsonObject[]>("sort");
            // Without a registered DbLogService, the result is still null and is returned as-is.
            if (this.GetService<DbLogService>() == null)
            {
                return result;
            }
            //设置默认值
            if (sortJson == null || sortJson.Length == 0)
            {
                // With no sort given, entries are ordered by logtime descending, newest first.
                sortJson = new JsonObject[] { new JsonObject(new KeyValuePair<string, object>("name", "logtime"), new KeyValuePair<string, object>("direction", "desc")) };
            }
            SortCondition[] sorts = JsonHelper.GetOrderConditions(type, sortJson);
            WhereCondition[] wheres = JsonHelper.GetWhereConditions(type, whereJson);
            // GetPaggingJson receives the page index and size parsed above, along with the
            // translated conditions.
            result = GetPaggingJson(type, index, size, wheres, sorts);
            return result;
        }
        /// <summary>
        /// 初始化日志数据库
        /// </summary>
        [ApiService("初始化日志数据库", true, false)]
        public dynamic InitialLogDb()
        {
            DbLogService logService = this.GetService<DbLogService>();
            if (logService == null)
            {
                return "日志服务不存在";
            }
            // InitialTables is told to drop tables that already exist, so log rows stored in them
            // are lost.
            logService.InitialTables(TableExistOperationType.Drop);
            return "初始化完成";
        }
        /// <summary>
        /// 查询类模型结构
        /// </summary>
        [PramaRule("modelType", "类型名【modelType】", 5, 100)]
        [ApiService("获取类模型结构")]
        public dynamic GetSchema(string modelType)
        {
            JsonObject result = null;
            IMyType type = null;
            // Lookup and schema building each have their own try block: a failed lookup logs
            // W2006, a null type logs W1002 and a schema failure logs W2007; each of these ends
            // with a null result rather than an exception.
            try
            {
                type = MyType.GetType(modelType, true);
            }
            catch (System.Exception ex)
            {
                this.LogError(ResultCode.W2006, modelType, ex.ToString());
            }
            if (type == null)
            {
                this.LogError(ResultCode.W1002, modelType);
            }
            if (type != null)
            {
                try
                {
                    result = SchemasContainer.GetSchemaInfo(type.Owner, 80);
                }
                catch (System.Exception ex)
                {
                    this.LogError(ResultCode.W2007, modelType, ex.ToString());
                }
            }
            return result;
        }


        [PramaRule("enumType", "类型名", 5, 100)]
        [ApiService("获取枚举结构", false, false)]
        public dynamic GetEnum(string enumType)
        {
            // Unknown enum names return null. Each item becomes an object with code, value and
            // text, keyed by its code, and the list is wrapped under the enum's type name.
            var model = MyType.GetEnumType(enumType);
            if (model == null)
            {
                return null;
            }
            List<JsonObject> items = new List<JsonObject>();
            foreach (var item in model.Items)
            {
                JsonObject subJson = new JsonObject(item.Code);
                subJson.Add("code", item.Code);
                subJson.Add("value", item.Value);
                subJson.Add("text", item.Text);
                items.Add(subJson);
            }
            JsonObject result = new JsonObject(model.TypeName);
            result.Add("name", model.TypeName);
            result.Add("items", items.ToArray());
            return result;
        }

        [ApiService("获取枚举结构列表", false, false)]
        public dynamic GetEnumList()
        {
            return MyType.GetEnumTypes();
        }
        [PramaRule("pageIndex", "分页页码", 0, 99999, false, 0)]
        [PramaRule("pageSize", "分页大小", 1, 99999, false, 100)]
        [ApiService("获取类模型列表", false, false)]
        public dynamic GetSchemaList(int pageIndex = 0, int pageSize = 100)
        {
            JsonObject result = new JsonObject();

            // Rows come from the type cache's monitor table; if the service returns something
            // other than a DataTable, the result is an empty object.
            var dt = GetService<IMyTypeCacheService>(MyTypeCacheService.Default).GetMonitorInfo() as DataTable;
            if (dt != null)
            {
                result.Add("rows", dt.ToJsonList(StringFormatType.RemoveLineAndFirstLower, pageIndex, pageSize).ToArray());
                result.Set("total", dt.Rows.Count);
                // pagecount is a ceiling division: 250 rows at pageSize 100 gives 2 full pages
                // plus 1 for the remainder, so 3, while 200 rows gives exactly 2. The pageSize
                // rule sets a minimum of 1, keeping the division defined.
                result.Set("pagecount", dt.Rows.Count / pageSize + (dt.Rows.Count % pageSize == 0 ? 0 : 1));
                result.Set("pageindex", pageIndex);
                result.Set("pagesize", pageSize);
            }
            return result;
        }
        [ApiService("获取所有Type", false, false)]
        public dynamic GetAllMyTypes()
        {
            var list = MyType.GetAll();
            var result = new List<String>();
            foreach (var type in list)
            {
                // Only the owner's full name is returned for each registered model type.
                result.Add(type.Owner.FullName);
            }
            return result.ToArray();
        }
        [ApiService("检查表结构和类型结构是否一致", false, false)]
        public dynamic CheckDbSchema()
        {
            var dbSession = GetService<IDBSession>();
            foreach (var type in MyType.GetAll())
            {
                // Each registered model type's table schema is passed to SynchroDbSchema; the
                // endpoint itself returns null, so the caller gets no per-type report.
                dbSession.SynchroDbSchema(type.GetTableSchema(false), "");
            }
            return null;
        }
        [PramaRule("modelType", "类型名【modelType】", 5, 100)]
        [ApiService("获取Type", false, false)]
        public dynamic GetMyType()
        {
            string modelType = this["modelType"].ToString();
            // The name must first resolve as a CLR type, searched case-insensitively through
            // Type.GetType and then through every loaded assembly. Only then is MyType asked for
            // it; a name no loaded assembly knows is rejected with a failure DataResult.
            if (Type.GetType(modelType, false, true) == null
                && !AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetType(modelType, false, true) != null))
            {
                return new DataResult(false, "未获取到类型：" + modelType);
            }
            var type = MyType.GetType(modelType, true);
            // The DataResult succeeds with the owner's full name, or fails with the same message
            // when MyType cannot map the type.
            return new DataResult(type != null, type == null ? "未获取到类型：" + modelType : type.Owner.FullName);
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        [PramaRule("modelType", "类型名【modelType】", 0, 100, false, "")]
        [ApiService("清除缓存")]
        public dynamic ClearCache(string modelType)
        {
            // Clears the type cache, every session, the schema cache and the application's global
            // caches in one call, so logged-in sessions are dropped as well.
            MyType.ClearCache();
            SessionContainer.RemoveAll();
            SchemasContainer.RemoveAll();
            WebApplication.ClearGlobalCache();
            return new { };
        }
        /// <summary>
        /// 系统路由信息
        /// </summary>
        [ApiService("获取系统API路由信息", false, false)]
        public dynamic GetRouteTable()
        {
            List<Object> result = new List<Object>();
            foreach (Route route in RouteTable.Routes)
            {
                // Only routes whose handler derives from BaseController are listed. For a route
                // URL such as "api/dev/{action}", the part before {action} is "api/dev/", giving
                // the name "api.dev".
                if (route.RouteHandler.GetType().IsSubclassOf(typeof(BaseController)))
                {
                    var funcName = route.Url.Substring(0, route.Url.IndexOf("{action}"));
                    result.Add(new { name = funcName.Trim('/').Replace('/', '.'), route = route.Url, action = funcName, handler = route.RouteHandler.ToString() });
                }
            }
            return result;
        }
        /// <summary>
        /// 获取服务容器信息
        /// </summary>
        [PramaRule("pageIndex", "分页页码", 0, 99999, false, 0)]
        [PramaRule("pageSize", "分页大小", 1, 99999, false, 100)]
        [ApiService("获取系统已注册Service信息")]
        public dynamic GetServiceList(int pageIndex = 0, int pageSize = 100)
        {
            JsonObject result = new JsonObject();
            // Same paging and pagecount arithmetic as GetSchemaList, over the service container's
            // monitor table.
            var dt = ServicesContainer.GetMonitorInfo();
            result.Add("rows", dt.ToJsonList(StringFormatType.RemoveLineAndFirstLower, pageIndex, pageSize).ToArray());
            result.Set("total", dt.Rows.Count);
            result.Set("pagecount", dt.Rows.Count / pageSize + (dt.Rows.Count % pageSize == 0 ? 0 : 1));
            result.Set("pageindex", pageIndex);
            result.Set("pagesize", pageSize);
            return result;
        }
        /// <summary>
        /// 获取系统Session信息
        /// </summary>
        [PramaRule("pageIndex", "分页页码", 0, 99999, false, 0)]
        [PramaRule("pageSize", "分页大小", 1, 99999, false, 100)]
        [ApiService("获取系统Session信息", true)]
        public dynamic GetSessionList(int pageIndex = 0, int pageSize = 100)
        {
            JsonObject result = new JsonObject();
            // Session entries are returned as a single page: pagecount and pagesize both equal the
            // entry count, and pageindex is 0.
            var list = SessionContainer.GetMonitorInfo();
            result.Add("rows", list.ToArray());
            result.Set("total", list.Length);
            result.Set("pagecount", list.Length);
            result.Set("pageindex", 0);
            result.Set("pagesize", list.Length);
            return result;
        }

        /// <summary>
        /// 获取系统监控信息
        /// </summary>
        [PramaRule("type", "监控数据类型", 3, 100)]
        [PramaRule("pageIndex", "分页页码", 0, 99999, false, 0)]
        [PramaRule("pageSize", "分页大小", 1, 99999, false, 100)]
        [ApiService("获取系统监控信息")]
        public dynamic GetSysMonitor(SysMonitorDataType type, int pageIndex = 0, int pageSize = 100)
        {
            DataTable dt = null;
            JsonObject result = new JsonObject();
            // Each monitor type picks its own DataTable source; a value with no case here leaves
            // dt null and yields an empty object.
            switch (type)
            {
                case SysMonitorDataType.ErrorCode:
                    dt = SysMonitor.GetErrorCodesInfo();
                    break;
                case SysMonitorDataType.Services:
                    dt = SysMonitor.GetServicesInfo();
                    break;
                case SysMonitorDataType.Session:
                    dt = SessionContainer.GetSessionInfo();
                    break;
            }
            if (dt != null)
            {
                result.Add("rows", dt.ToJsonList(StringFormatType.RemoveLineAndFirstLower, pageIndex, pageSize).ToArray());
                result.Set("total", dt.Rows.Count);
                result.Set("pagecount", dt.Rows.Count / pageSize + (dt.Rows.Count % pageSize == 0 ? 0 : 1));
                result.Set("pageindex", pageIndex);
                result.Set("pagesize", pageSize);
            }
            return result;
        }

        #endregion
    }
}
