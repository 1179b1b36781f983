using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 基础控制器(所有业务控制器从此类型派生)
    /// </summary>
    /// <remarks>
    /// [ApiController] marks every controller of the layer as an API endpoint, which is what the
    /// middlewares look for (HttpContextExtensions.IsApiControllerRequest).
    /// </remarks>
    [ApiController]
    public abstract partial class BaseController : ControllerBase
    {
        #region 初始化

        /// <summary>
        /// 数据库会话(插件控制器重写为插件的会话)
        /// </summary>
        protected virtual IDBSession DbSession => GetService<IDBSession>();

        /// <summary>
        /// 数据所有者(为null时不做数据权限检查)
        /// </summary>
        protected virtual IDataOwner DataOwner => null;

        /// <summary>
        /// 二次初始化，由ActionFilter在执行Action之前调用
        /// </summary>
        internal virtual Task InitialAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            InitialTerminal(apiService, checkToken, checkAuthorization);
            return InitialTerminalAsync(apiService);
        }

        /// <summary>
        /// 终端初始化(同步；插件控制器(011、012、023)重写，建立各自的终端)
        /// </summary>
        protected virtual IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            return InitialTerminal(apiService);
        }

        /// <summary>
        /// 终端初始化(同步，不分检查项；插件控制器(010、012)重写)
        /// </summary>
        protected virtual IRequestTerminal InitialTerminal(IApiService apiService)
        {
            return null;
        }

        /// <summary>
        /// 终端初始化(直接派生的控制器按需重写；Controller与ViewController有各自的终端)
        /// </summary>
        protected virtual Task<IRequestTerminal> InitialTerminalAsync(IApiService apiService)
        {
            return Task.FromResult<IRequestTerminal>(null);
        }

        #endregion

        #region 服务与请求信息

        /// <summary>
        /// 获取服务(会话服务按请求token取)
        /// </summary>
        protected T GetService<T>(T defaultValue = default) where T : IService
        {
            return ServicesContainer.GetService<T>(defaultValue, GetAccessToken());
        }

        /// <summary>
        /// 请求的访问凭证(会话标识)
        /// </summary>
        protected string GetAccessToken()
        {
            return HttpContext == null ? "" : HttpContext.GetRequestToken();
        }

        /// <summary>
        /// 请求的授权信息
        /// </summary>
        protected string GetRequestAuthorization()
        {
            return HttpContext.GetRequestAuthorization();
        }

        /// <summary>
        /// 客户端信息
        /// </summary>
        protected IRequestClientInfo GetClientInfo()
        {
            return HttpContext.Request.GetClientInfo(GetAccessToken());
        }

        /// <summary>
        /// 客户端标识
        /// </summary>
        protected string GetClientId()
        {
            return HttpContext.GetRequestClientId();
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        protected string GetClientIp()
        {
            return HttpContext.Request.GetClientIp();
        }

        /// <summary>
        /// 请求的语言
        /// </summary>
        protected virtual Task<LangCode> GetLangAsync()
        {
            return Task.FromResult(HttpContext.GetUserLanguages());
        }

        /// <summary>
        /// 当前会话的数据
        /// </summary>
        protected T GetSessionData<T>() where T : class, ISessionData, new()
        {
            return HttpContext.GetSessionData<T>();
        }

        #endregion

        #region 结果与日志

        /// <summary>
        /// 错误结果(按请求的语言取代码文本)
        /// </summary>
        protected ErrorResult<T> ErrorResult<T>(T code, params string[] args) where T : struct, Enum
        {
            return new ErrorResult<T>(code, HttpContext == null ? LangCode.Default : HttpContext.GetUserLanguages(), args);
        }

        /// <summary>
        /// 记录错误并返回错误结果
        /// </summary>
        protected ErrorResult<T> LogError<T>(T code, params string[] args) where T : struct, Enum
        {
            ServicesContainer.GetService<ILogService>()?.Error(code, args, DateTime.Now.ToLongTimeStamp(), LogSource.System);
            return ErrorResult(code, args);
        }

        /// <summary>
        /// 记录一般信息
        /// </summary>
        protected void LogInfo<T>(T code, params string[] args) where T : struct, Enum
        {
            ServicesContainer.GetService<ILogService>()?.Info(code, args, DateTime.Now.ToLongTimeStamp(), LogSource.System);
        }

        /// <summary>
        /// 记录诊断信息
        /// </summary>
        protected void LogDebug<T>(T code, params string[] args) where T : struct, Enum
        {
            ServicesContainer.GetService<ILogService>()?.Debug(code, args, DateTime.Now.ToLongTimeStamp(), LogSource.System);
        }

        /// <summary>
        /// 未登录的请求
        /// </summary>
        protected DataResult NoSessionRequest()
        {
            return ErrorResult(MetaCodes.W2112);
        }

        /// <summary>
        /// 未上传文件的请求
        /// </summary>
        protected DataResult NoUploadFile()
        {
            return ErrorResult(MetaCodes.W3015, "file");
        }

        /// <summary>
        /// 代码页面(按请求的语言取代码文本)
        /// </summary>
        protected virtual async Task<ViewResult> ViewResultAsync<T>(T code, params string[] args) where T : struct, Enum
        {
            return new ViewResult<T>(code, await GetLangAsync(), args);
        }

        #endregion

        #region 对象读写

        /// <summary>
        /// 保存对象(新增或修改)
        /// </summary>
        protected IOperation SaveObject(Type type, IPropertyValueCollection values)
        {
            return MyType.GetType(type).SaveObject(DbSession, DataOwner, values) as IOperation;
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        protected int DeleteObject(Type type, string key)
        {
            return MyType.GetType(type).DeleteObject(DbSession, DataOwner, key);
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        protected IOperation GetObject(Type type, string key, params string[] suffix)
        {
            return MyType.GetType(type).GetObject(DbSession, DataOwner, key, suffix);
        }

        /// <summary>
        /// 获取对象(按主键)
        /// </summary>
        protected T GetObject<T>(string key, params string[] suffix) where T : IOperation, new()
        {
            return MyType.GetObject<T>(DbSession, DataOwner, key, suffix);
        }

        /// <summary>
        /// 获取对象(按ID；Account 010)
        /// </summary>
        protected T GetObject<T>(long id, params string[] suffix) where T : IOperation, new()
        {
            return MyType.GetType<T>(false).GetObject(DbSession, DataOwner, id, suffix);
        }

        /// <summary>
        /// 保存业务对象并按Key重新读取(Account 010)
        /// </summary>
        protected T SaveAndGetObject<T>(T obj) where T : IOperation, new()
        {
            SaveObject(obj);
            return GetObject<T>(obj.Key);
        }

        /// <summary>
        /// 获取对象(按条件，取第一个)
        /// </summary>
        protected T GetObject<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression, params string[] suffix) where T : IOperation, new()
        {
            return MyType.GetObject<T>(DbSession, DataOwner, expression, suffix);
        }

        /// <summary>
        /// 保存业务对象
        /// </summary>
        protected T SaveObject<T>(T obj, bool usingAop = true) where T : IOperation, new()
        {
            return MyType.GetType<T>().SaveObject(DbSession, DataOwner, obj, null, usingAop);
        }

        /// <summary>
        /// 获取对象列表(按条件与排序；条件为null时取全部；Admin 011)
        /// </summary>
        protected T[] GetObjects<T, T1>(System.Linq.Expressions.Expression<Func<T, bool>> expression, System.Linq.Expressions.Expression<Func<T, T1>> orderBy, DBServices.SortType sortType = DBServices.SortType.DESC, params string[] suffix) where T : IOperation, new()
        {
            return MyType.GetType<T>(false).GetObjects(DbSession, DataOwner, expression, orderBy, sortType, suffix);
        }

        /// <summary>
        /// 对象不存在的错误结果(Admin 011)
        /// </summary>
        protected DataResult ObjectNotExists<T>()
        {
            return ErrorResult(MetaCodes.ObjectNotExists, typeof(T).Name);
        }

        /// <summary>
        /// 获取数据操作器
        /// </summary>
        protected IDBOperator<T> GetDBOperator<T>(string tableNameSuffix = "") where T : IOperation, new()
        {
            return MyType.GetDBOperator<T>(DbSession, tableNameSuffix);
        }

        /// <summary>
        /// 获取对象指定字段的值
        /// </summary>
        protected string GetObjectFieldValue(IMyType type, string key, string columnName, params string[] suffix)
        {
            TableSchema schema = type.GetTableSchema();
            ITableField field = schema.Columns.FirstOrDefault(p => p.ColumnName == columnName);
            IPropertyValueCollection values = DbSession.GetObject(DataOwner, schema, key, false, suffix);
            return values == null || field == null ? null : values.GetValue(field)?.ToString();
        }

        /// <summary>
        /// 以上传文件的文本修改对象指定字段的值
        /// </summary>
        protected object UpdateObjectFieldFile(IMyType type, string key, string columnName, IFormFile file, params string[] suffix)
        {
            TableSchema schema = type.GetTableSchema();
            ITableField field = schema.Columns.FirstOrDefault(p => p.ColumnName == columnName);
            string text = new StreamReader(file.OpenReadStream()).ReadToEnd();
            PropertyValueCollection values = new PropertyValueCollection(type);
            values.Add(field, text);
            // the session's Update only queues the statement in a transaction: the commit runs it
            DbSession.BeginTransaction("BaseController UpdateObjectFieldFile");
            DbSession.Update(DataOwner, schema, suffix.FirstOrDefault() ?? "", values, key);
            return DbSession.CommitTransaction();
        }

        /// <summary>
        /// 分页查询(字段名不混淆)
        /// </summary>
        protected JsonObject GetPagingJson(IQueryDataSource source, IPagingQueryOption option, ViewFlag flag)
        {
            return GetPagingJson(NameObfuscateType.None, source, option, flag);
        }

        /// <summary>
        /// 分页查询：total/pagecount/pageindex/pagesize/modeltype/rows
        /// </summary>
        protected JsonObject GetPagingJson(NameObfuscateType obfuscateType, IQueryDataSource source, IPagingQueryOption option, ViewFlag flag)
        {
            IMyType type = source.ModelType;
            TableSchema schema = type.GetTableSchema();
            IDBSession dbSession = source.DBSession ?? DbSession;
            int pageIndex = option.PageIndex < 0 ? 0 : option.PageIndex;
            var list = dbSession.GetObjects(DataOwner, schema, option.WhereConditions, option.SortConditions, option.PageSize, pageIndex * option.PageSize, false, source.TableNameSuffix ?? new string[0]);
            long total = dbSession.GetObjectCount(DataOwner, schema, option.WhereConditions, source.TableNameSuffix ?? new string[0]);
            var properties = type.GetProperties(flag);
            var rows = new List<JsonObject>();
            foreach (var values in list)
            {
                var json = values.ConvertToObject().ToJson(obfuscateType);
                foreach (var name in json.Keys.ToArray())
                {
                    ITableField field = type.GetTableField(name, obfuscateType);
                    if (field != null && !properties.Any(p => type.GetTableField(p) == field))
                    {
                        json.Remove(name);
                    }
                }
                rows.Add(json);
            }
            JsonObject result = new JsonObject();
            result.Add("total", total);
            result.Add("pagecount", option.PageSize > 0 ? Math.Ceiling(total * 1.0 / option.PageSize) : 0);
            result.Add("pageindex", pageIndex);
            result.Add("pagesize", option.PageSize);
            result.Add("modeltype", type.Owner.FullName);
            result.Add("rows", rows.ToArray());
            return result;
        }

        #endregion
    }
}
