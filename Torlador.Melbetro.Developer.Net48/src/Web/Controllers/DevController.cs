/*
 * Serves developer and diagnostic endpoints. Each action reads its inputs from the query string,
 * from the base controller's indexer, or from method arguments bounded by PramaRule attributes. It
 * then asks a shared static container or a resolved service for data and either returns an object
 * to the caller or writes an HTML message through Context.ResponseMsg. Most list actions return
 * the same paging shape: rows, total, pagecount, pageindex and pagesize. InitialDatabase and
 * UpdateDatabase are protected helpers that derived controllers call with a model DLL path.
 * ClearCache empties several application-wide static caches that the other actions read from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web.Routing;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Service;
using Torlador.Melbetro.Developer.Tools;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Routine;
using Torlador.Melbetro.Web.Service;
using static System.IO.File;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// 开发控制器
    /// </summary>
    public class DevController : BaseController
    {
        #region 1、默认方法

        /// <summary>
        /// 默认方法：返回当前请求的参数列表
        /// <para>格式：json 或者 "text"</para>
        /// </summary>
        [ApiService(description: "服务探测,返回请求参数")]
        public override object Index()
        {
            // Echoes the parsed request parameters back to the caller, so it shows exactly what
            // the server received.
            return Context.Request.GetPramaJson();
        }

        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="url">跳转路径</param>
        [ApiService(description: "系统启动")]
        public void Startup()
        {
            // The url value comes only from the query string. A redirect happens only when
            // IsLocalUrl accepts it; any other value, including an empty one, falls through to the
            // status page below.
            var url = Context.Request.QueryString["url"];
            if (!string.IsNullOrEmpty(url) && IsLocalUrl(url))
            {
                Context.Response.Redirect(url);
                // Returning here keeps the status page from being built and written after the
                // redirect has been issued.
                return;
            }

            // Builds a full-screen status page with inline styles. It shows the system title, a
            // login link, the names of the three cache providers, the licence line, any startup
            // errors and a footer, each appended in that visual order.
            var sb = new StringBuilder();
            sb.Append(
                "<div style = \"overflow:hidden; text-align: center;position:absolute;top:0px;left:0px;right:0px;bottom:0px; width:100%;height:100%;background-color:#2C3E50;\">");
            sb.Append("<h1 style = \"text -align:center;margin-top:10%\" ><i> Torlador <span style = \"color:red\" > " +
                      WebApplication.Instance.SysTitle + " </span> System </i> </h1>");
            sb.Append(
                "<h2 style = \"text -align:center;margin-top:-25px; margin-left:250px;\"><span style = \"text-align:center;opacity:0.5;font-size:50%;\"> All services are" +
                "<span style= \"color:red\" > running...</span ></span ></h2>");
            sb.Append("<h2 style= \"text -align:center;margin-top:5%;\"><span style=\"color:red\">" +
                      "<a href= \"" + WebApplication.Instance.LoginUrl +
                      "\"> Login </a></span> </h2>");
            sb.Append("<div style= \"text-align:left;font-size:70%;width:70%;margin:auto;\">");
            sb.Append("<div style= \"width:100%;text-align:left;margin-top:10%;\">SessionCacheProvider:<span " +
                      "style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.SessionCacheProvider +
                      "</span> </div>");
            sb.Append("<div style= \"width:100%;text-align:left;\">SchemaCacheProvider:<span " +
                      "style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.SchemaCacheProvider +
                      "</span> </div>");
            sb.Append("<div style= \"width:100%;text-align:left;\">CacheProvider:<span " +
                      "style=\"color:grey;font-size:70%;\">" + WebApplication.Instance.CacheProvider +
                      "</span> </div>");
            // When ExpireAt is null or empty, RegistMessage is shown in its place, so this line
            // always carries some licence text.
            sb.Append("<div style= \"width:100%;text-align:left;\">License Expire At:<span " +
                      "style=\"color:red;font-size:70%;\">" +
                      (string.IsNullOrEmpty(ServicesContainer.ExpireAt)
                          ? ServicesContainer.RegistMessage
                          : ServicesContainer.ExpireAt) + "</span> </div>");

            sb.Append("</div>");
            sb.Append("<br>");

            // The error block appears only when startup did not report success, and each entry of
            // Errors is written on its own line.
            if (!WebApplication.Instance.Success)
            {
                sb.Append("<span style=\"text-align:center;font-size:80%;\">启动时发生错误：</span><br>");
                foreach (var err in WebApplication.Instance.Errors)
                {
                    sb.Append("<span style = \"text-align:center;font-size:70%;\">" + err + "</span><br>");
                }
            }

            // The footer year is taken from DateTime.Now at request time, not at startup.
            sb.Append("<h4 style= \"text -align:center;position: absolute;left:0px;right:0px; bottom:10px;opacity:0.6;\">" +
                      "<span style= \"color:red\"> Power </span> by " +
                      "Peltarex.cn & All copyright reserved<span style= \"color:red\">©</span > " +
                      DateTime.Now.Year + " Nanjing PeltaRex Co.,Ltd.</h4>");
            sb.Append("</ div >");

            // Sends the assembled HTML in one response under the heading text passed first.
            Context.ResponseMsg("启动", sb.ToString());
        }

        /// <summary>
        /// 判断跳转路径是否指向本站
        /// </summary>
        /// <param name="url">跳转路径</param>
        private static bool IsLocalUrl(string url)
        {
            // Resolves url against the current request URL, so a relative path inherits the
            // current scheme and host. The result is accepted only if its scheme is http or https
            // and its host equals the current host, ignoring case; the port is not compared. For
            // example, "/admin" resolves onto the current host and passes, while a
            // protocol-relative "//otherhost/x" resolves to otherhost and fails the host check.
            var current = System.Web.HttpContext.Current.Request.Url;
            Uri target;
            return Uri.TryCreate(current, url, out target)
                   && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                   && string.Equals(target.Host, current.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 数据库初始化
        /// </summary>
        /// <param name="dllpath">模型定义DLL路径</param>
        /// <param name="assemblyName">数据库实体列表！使用的DLL程序集名称</param>
        /// <param name="drop">True:执行完毕后是否清空已有数据库</param>
        protected void InitialDatabase(string dllpath, string assemblyName, bool drop = false)
        {
            // MapPath turns the virtual DLL path into a physical one, and the file's existence is
            // checked first. A missing DLL therefore produces a readable message instead of an
            // exception from the loader.
            var path = System.Web.HttpContext.Current.Server.MapPath(dllpath);
            if (Exists(path))
            {
                try
                {
                    // Any exception from building the schema is written into the response as text
                    // instead of propagating out of the request.
                    MyType.InitialDb(assemblyName, path);
                }
                catch (Exception ex)
                {
                    Context.ResponseMsg("初始化数据库", ex.ToString());
                }
            }
            else
                Context.ResponseMsg("初始化数据库",
                    $"{System.Web.HttpUtility.HtmlEncode(Context.Request.QueryString["name"])}dll文件不存在，<span style=\"color:red;\">{path}</span>");
        }

        /// <summary>
        /// 更新数据库表！
        /// </summary>
        /// <param name="dllpath">模型定义DLL路径</param>
        /// <param name="assemblyName">数据库实体列表！使用的DLL程序集名称</param>
        /// <param name="operationType">更新操作类型</param>
        protected void UpdateDatabase(string dllpath, string assemblyName,
            TableExistOperationType operationType = TableExistOperationType.Rename)
        {
            // Follows the same flow as InitialDatabase, but passes operationType through to
            // InitialDb to control how tables that already exist are handled. It defaults to
            // Rename.
            var path = System.Web.HttpContext.Current.Server.MapPath(dllpath);
            if (Exists(path))
            {
                try
                {
                    MyType.InitialDb(assemblyName, path, operationType);
                }
                catch (Exception ex)
                {
                    Context.ResponseMsg("更新数据库", ex.ToString());
                }
            }
            else
                Context.ResponseMsg("更新数据库",
                    $"{System.Web.HttpUtility.HtmlEncode(Context.Request.QueryString["name"])}dll文件不存在，<span style=\"color:red;\">{path}</span>");
        }

        /// <summary>
        /// 启动或关闭指定级别日志(系统重启后失效)
        /// </summary>
        /// <param name="logService">日志服务实例</param>
        /// <param name="logLevel">日志级别</param>
        /// <param name="enable">True:启动 False:不启动</param>
        /// <returns>当前日志启动级别</returns>
        [PramaRule("logLevel", "日志级别【logLevel】", 1, 50)]
        [PramaRule("enable", "启动【enable】", 1, 5)]
        [ApiService(description: "启动或关闭指定级别日志(系统重启后失效)", isPublic: true)]
        public object SetLogLevel([Service] ILogService logService, LogLevelTypes logLevel, bool enable)
        {
            // LogLevelTypes is combined as bit flags. Enabling ORs the given bits in, and
            // disabling clears only those bits with AND NOT, leaving the other levels unchanged.
            // Example: with the current flags 0b0011, disabling 0b0010 leaves 0b0001.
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
        /// 获取系统日志列表
        /// </summary>
        /// <returns>系统日志列表Json字符串</returns>
        [PramaRule("modeltype", "modeltype", 0, 1000)]
        [PramaRule("pagesize", "pagesize", 0, 500, false)]
        [PramaRule("pageindex", "pageindex", 0, 10000, false)]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取系统日志列表数据", true, false)]
        public object GetSysLogList()
        {
            // These defaults apply only when the parameter is absent. If a value is present but
            // not numeric, int.TryParse sets the out variable to 0, so pagesize becomes 0 rather
            // than staying 100.
            var pagesize = 100;
            var pageindex = 0;
            var modeltype = this["modelType"].ToString();

            var pramaValue = this["pagesize"];
            if (pramaValue.Exist)
            {
                int.TryParse(pramaValue.ToString(), out pagesize);
            }

            pramaValue = this["pageindex"];
            if (pramaValue.Exist)
            {
                int.TryParse(pramaValue.ToString(), out pageindex);
            }

            JsonObject result = null;
            // An unknown model type records error W1002 and returns an empty object before any
            // query is built.
            var myType = MyType.GetType(modeltype);
            if (myType == null)
            {
                this.Error(ResultCode.W1002, modeltype);
                return new { };
            }

            var where = Context.Request.GetPramaValue<JsonObject[]>("where");
            var sort = Context.Request.GetPramaValue<JsonObject[]>("sort");

            // When no DbLogService is registered, the method returns the still-null result.
            var logService = GetService<DbLogService>();
            if (logService == null)
            {
                return result;
            }

            // Without a caller-supplied sort, rows are ordered by logtime descending, so the
            // newest log entries come first.
            if (sort == null || sort.Length == 0)
            {
                sort = new[]
                {
                    new JsonObject(new KeyValuePair<string, object>("name", "logtime"),
                        new KeyValuePair<string, object>("direction", "desc"))
                };
            }

            // The JSON sort and filter arrays are converted into conditions against the resolved
            // type, so field names are checked against that type.
            var orderConditions = JsonHelper.GetOrderConditions(myType, sort);
            var whereContions = JsonHelper.GetWhereConditions(myType, where);


            var dbs = logService.DbSession;

            // The query runs on the log service's own DbSession, not on a default session. Paging
            // uses the parsed pageindex and pagesize.
            result = GetPaggingJson(dbs, myType, pageindex, pagesize, whereContions, orderConditions);

            return result;
        }


        /// <summary>
        /// 获取模型定义！schema 信息
        /// </summary>
        /// <param name="modelType">实体类名称</param>
        /// <returns>实体类结构的Json字符串</returns>
        [PramaRule("modelType", "类型名【modelType】", 5, 100)]
        [ApiService(description: "获取类模型结构")]
        public object GetSchema(string modelType)
        {
            JsonObject result = null;
            IMyType myType = null;
            // Type lookup failures and a null lookup result are both recorded as errors. If the
            // lookup throws, myType stays null, so both W2006 and W1002 are recorded for the same
            // request.
            try
            {
                myType = MyType.GetType(modelType);
            }
            catch (Exception ex)
            {
                this.Error(ResultCode.W2006, new[] {modelType, ex.ToString()});
            }

            if (myType == null)
            {
                this.Error(ResultCode.W1002, modelType);
            }

            if (myType != null)
                try
                {
                    // Schema JSON is built from the CLR type held in Owner, and any failure is
                    // recorded as W2007 with the exception text. In that case the method returns
                    // null.
                    result = SchemasContainer.GetSchemaInfo(myType.Owner, 80);
                }
                catch (Exception ex)
                {
                    this.Error(ResultCode.W2007, new[] {modelType, ex.ToString()});
                }


            return result;
        }

        /// <summary>
        /// 获取枚举模型定义！schema 信息
        /// </summary>
        /// <param name="enumType">枚举类名称</param>
        /// <returns>枚举类结构的Json字符串</returns>
        [PramaRule("enumType", "类型名", 5, 100)]
        [ApiService(description: "获取枚举结构")]
        public object GetEnum(string enumType)
        {
            // Delegates entirely to SchemasContainer and returns whatever it produces for the
            // given enum name.
            return SchemasContainer.GetEnumInfo(enumType);
        }

        /// <summary>
        /// 获取所有缓存的实体类模型定义！验证及自动生成页面前置条件！必须放在一起！Schema 和 Entity 信息！
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页显示行数</param>
        /// <returns>实体类结构的Json字符串, 分页处理</returns>
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService(description: "获取类模型列表")]
        public object GetSchemaList(int pageIndex = 0, int pageSize = 100)
        {
            JsonObject result = new JsonObject();

            // Falls back to MyTypeCacheService.Default when no cache service is registered. Rows
            // are filled only when the monitor info is a DataTable; otherwise the caller gets an
            // empty JsonObject.
            var table = GetService<IMyTypeCacheService>(defaultValue: MyTypeCacheService.Default).GetMonitorInfo();

            if (table is DataTable)
            {
                DataTable dt = (DataTable) table;
                result.Add("rows", dt.ToJsonList(StringFormatType.CamelCase, pageIndex, pageSize).ToArray());
                result.Set("total", dt.Rows.Count);
                // Computes the page count as a ceiling division. For example, 250 rows at pageSize
                // 100 give 2 + 1 = 3 pages, and 200 rows give exactly 2. The PramaRule minimum of
                // 1 keeps pageSize from being zero.
                result.Set("pagecount", dt.Rows.Count / pageSize + (dt.Rows.Count % pageSize == 0 ? 0 : 1));
                result.Set("pageindex", pageIndex);
                result.Set("pagesize", pageSize);
            }

            return result;
        }

        /// <summary>
        /// 获取全部类
        /// </summary>
        /// <returns>className[]</returns>
        [ApiService(description: "获取所有Type")]
        public object GetAllMyTypes()
        {
            // Collects the full CLR type name of each registered type's Owner, in the order GetAll
            // returns them.
            var all = MyType.GetAll();
            var list = new System.Collections.Generic.List<string>();

            foreach (var type in all)
            {
                list.Add(type.Owner.FullName);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 检查数据库表结构和类型结构是否一致！
        /// </summary>
        /// <returns>null</returns>
        [ApiService(description: "检查表结构和类型结构是否一致")]
        public object CheckDbSchema()
        {
            // The session defaults to null when no IDBSession service is registered. Each known
            // type's table schema is then passed to SynchroDbSchema one at a time, and the method
            // returns null in every case.
            var session = GetService(defaultValue: (IDBSession) null);
            var all = MyType.GetAll();
            foreach (var typeOperation in all)
            {
                session.SynchroDbSchema(typeOperation.GetTableSchema(false));
            }

            return null;
        }

        /// <summary>
        /// 获取指定Type数据
        /// </summary>
        /// <returns>className: string</returns>
        [PramaRule("modelType", "类型名【modelType】", 5, 100)]
        [ApiService(description: "获取Type")]
        public object GetMyType()
        {
            var name = this["modelType"].ToString();

            // The name must first resolve as a loaded CLR type, case-insensitively, through
            // Type.GetType or any assembly in the current AppDomain. Only then is MyType
            // consulted; otherwise a failure result is returned immediately.
            if (Type.GetType(name, false, true) == null &&
                AppDomain.CurrentDomain.GetAssemblies().All(a => a.GetType(name, false, true) == null))
            {
                return new DataResult(false, "未获取到类型：" + name);
            }

            var type = MyType.GetType(name);


            // The success flag mirrors whether MyType produced a wrapper. On success the message
            // carries the resolved full type name.
            return new DataResult(type != null, type == null ? "未获取到类型：" + name : type.Owner.FullName);
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        [ApiService(description: "清除缓存")]
        public object ClearCache(string modelType)
        {
            // Clears the type cache first, then every session, the schema cache and finally the
            // global web cache. The following schema, session and type lookups then rebuild from
            // scratch.
            MyType.ClearCache();
            SessionContainer.RemoveAll();
            SchemasContainer.RemoveAll();

            WebApplication.ClearGlobalCache();
            return new { };
        }

        /// <summary>
        /// 获取系统路由列表
        /// </summary>
        /// <returns>路由列表</returns>
        [ApiService(description: "获取系统API路由信息")]
        public object GetRouteTable()
        {
            var list = new System.Collections.Generic.List<object>();
            // Each entry of RouteTable.Routes is cast to Route inside the foreach, so the loop
            // expects every registered route to be a Route.
            foreach (Route item in RouteTable.Routes)
            {
                // Each route's URL must contain "{action}", and everything before it is taken as
                // the route prefix. Example: "api/dev/{action}" gives route "api/dev/" and uri
                // "api.dev", after trimming slashes and turning the inner ones into dots.
                var path = item.Url.Substring(0, item.Url.IndexOf("{action}", StringComparison.Ordinal));
                list.Add(new
                {
                    uri = path.Trim('/').Replace('/', '.'),
                    url = item.Url,
                    route = path,
                    HandlerInfo = item.RouteHandler.ToString()
                });
            }

            return list;
        }


        /// <summary>
        /// 获取系统已注册的服务列表
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns>系统已注册的服务列表, 分页处理</returns>
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService(description: "获取系统已注册Service信息")]
        public object GetServiceList(int pageIndex = 0, int pageSize = 100)
        {
            var result = new JsonObject();

            // Service monitor rows are paged with the same rows, total and pagecount shape as
            // GetSchemaList.
            var table = ServicesContainer.GetMonitorInfo();
            result.Add("rows", table.ToJsonList(StringFormatType.CamelCase, pageIndex, pageSize).ToArray());
            result.Set("total", table.Rows.Count);
            result.Set("pagecount", table.Rows.Count / pageSize + (table.Rows.Count % pageSize == 0 ? 0 : 1));
            result.Set("pageindex", pageIndex);
            result.Set("pagesize", pageSize);
            return result;
        }

        /// <summary>
        /// 当前Session列表
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns>当前Session列表</returns>
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService(description: "获取系统Session信息", isPublic: true)]
        public object GetSessionList(int pageIndex = 0, int pageSize = 100)
        {
            var result = new JsonObject();

            // pageIndex and pageSize are not applied here. Every session entry is returned in one
            // response, with pageindex 0 and pagesize equal to the number of entries.
            var list = SessionContainer.GetMonitorInfo();
            result.Add("rows", list.ToArray());
            result.Set("total", list.Length);
            result.Set("pagecount", list.Length);
            result.Set("pageindex", 0);
            result.Set("pagesize", list.Length);

            return result;
        }

        /// <summary>
        /// 获取系统监控运行信息
        /// </summary>
        /// <param name="type">SysMonitorDataType 枚举值</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns>系统监控数据, 分页处理</returns>
        [PramaRule("type", "监控数据类型", 3, 100)]
        [PramaRule("pageIndex", "分页页码", 0d, 99999d, false, 0d)]
        [PramaRule("pageSize", "分页大小", 1d, 99999d, false, 100d)]
        [ApiService(description: "获取系统监控信息")]
        public object GetSysMonitor(SysMonitorDataType type, int pageIndex = 0, int pageSize = 100)
        {
            DataTable data = null;
            var result = new JsonObject();
            var sm = new SysMonitor();
            // Only ErrorCodes, Services and Sessions produce data. Session data is gathered by
            // SessionContainer using this monitor instance, and any other type leaves data null.
            switch (type)
            {
                case SysMonitorDataType.ErrorCodes:
                    data = sm.GetErrorCodesInfo();
                    break;
                case SysMonitorDataType.Services:
                    data = sm.GetServicesInfo();
                    break;
                case SysMonitorDataType.Sessions:
                    data = SessionContainer.GetSessionInfo(sm);
                    break;
            }

            // When data is null, the caller receives an empty JsonObject with no paging keys.
            if (data != null)
            {
                // Applies the shared paging shape, using the same ceiling division for pagecount
                // as the other list actions.
                result.Add("rows", data.ToJsonList(StringFormatType.CamelCase, pageIndex, pageSize).ToArray());
                result.Set("total", data.Rows.Count);
                result.Set("pagecount", data.Rows.Count / pageSize + (data.Rows.Count % pageSize == 0 ? 0 : 1));
                result.Set("pageindex", pageIndex);
                result.Set("pagesize", pageSize);
            }

            return result;
        }

        #endregion
    }
}
