/*
 * Wraps one assembly as a plugin. The constructor reads descriptive text from the assembly's
 * attributes. InitialAsync then scans the assembly's types on a background task: it passes each
 * type to a callback, registers public enums and sorts types into model and controller lists. It
 * sets IsReady when the scan ends. InitialTablesAndViewsAsync and CacheModelTypes do nothing until
 * IsReady is set, and both work from the model list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM;

public class MetaPlugin
{
    private IDBSession _dbSession;

    public string AssemblyName { get; private set; }

    public string Title { get; private set; }

    public string Code { get; private set; }

    public string Category { get; private set; }

    public string Description { get; private set; }

    public bool IsFramework { get; private set; }

    public string Logo { get; private set; }

    public string Developer { get; private set; }

    public string License { get; private set; }

    public string Version { get; private set; }

    public Type ErrorCodeType { get; set; }

    public int ErrorCodeStart { get; set; }

    public int ErrorCodeEnd { get; set; }

    /// <summary>
    /// Namespace prefixes that InitialAsync skips. The constructor sets it to an empty array, and
    /// null or empty means nothing is filtered.
    /// </summary>
    public string[] IgnoreNamespaces { get; set; }

    /// <summary>
    /// Becomes true at the end of InitialAsync even when the scan threw, so ready does not mean
    /// every type was classified.
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// Stays 0 when InitialAsync takes the early path where both interface bases are null, because
    /// only the full scan stamps it.
    /// </summary>
    public long ReadyTime { get; private set; }


    [NonSerialized]
    private Assembly _assembly;

    private Type _controllerInterfaceBase;

    #region Controller & Model
    /// <summary>
    /// Each read builds a new array from the list, so callers cannot change the registered set.
    /// </summary>
    public Type[] Controllers
    {
        get { return _c_list.ToArray(); }
    }

    public Type[] ModelTypes
    {
        get { return _m_list.ToArray(); }
    }

    #endregion Controller & Model End

    public IDBSession DbSession
    {
        get { return _dbSession; }
        private set { _dbSession = value; }
    }

    #region Constructor
    /// <summary>
    /// Fixes the model base to BizModel.IBizObject, so only the controller base can be left null
    /// here.
    /// </summary>
    protected MetaPlugin(Assembly assembly, string category = "", IDBSession dbSession = null, bool isFramework = false, Type controllerInterfaceBase = null) :
            this(assembly, category, dbSession, isFramework, typeof(BizModel.IBizObject), controllerInterfaceBase)
    { }

    private List<Type> _c_list = new();
    private List<Type> _m_list = new();

    /// <summary>
    /// The constructor overwrites this initializer with its argument, so passing null turns off
    /// model collection.
    /// </summary>
    private Type _modelInterfaceBase = typeof(BizModel.IBizObject);
    public MetaPlugin(Assembly assembly, string category, IDBSession dbSession, bool isFramework, Type modelInterfaceBase, Type controllerInterfaceBase)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        _assembly = assembly;
        Category = category;
        AssemblyName = assembly.GetName().Name;

        object[] arrAttribute = _assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
        string description = arrAttribute.Length > 0 ? (arrAttribute[0] as AssemblyDescriptionAttribute).Description : "";

        Description = description;

        arrAttribute = _assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
        string title = arrAttribute.Length > 0 ? (arrAttribute[0] as AssemblyTitleAttribute).Title : "";

        Title = title;

        arrAttribute = _assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
        string developer = arrAttribute.Length > 0 ? (arrAttribute[0] as AssemblyCompanyAttribute).Company : "";

        Developer = developer;

        arrAttribute = _assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
        string license = arrAttribute.Length > 0 ? (arrAttribute[0] as AssemblyCopyrightAttribute).Copyright : "";

        License = license;

        arrAttribute = _assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
        // Code is taken from the product attribute, not from a separate code attribute.
        string code = arrAttribute.Length > 0 ? (arrAttribute[0] as AssemblyProductAttribute).Product : "";

        Code = code;

        arrAttribute = _assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
        string version = arrAttribute.Length > 0 ? (arrAttribute[0] as AssemblyFileVersionAttribute).Version : "1.0.0.0";

        Version = version;

        #region Props
        DbSession = dbSession;

        IgnoreNamespaces = Array.Empty<string>();

        IsFramework = isFramework;

        IsReady = false;
        #endregion Props End

        _modelInterfaceBase = modelInterfaceBase;
        _controllerInterfaceBase = controllerInterfaceBase;
    }
    #endregion Constructor End

    #region Initial tables
    /// <summary>
    /// Returns 0 without touching the database until InitialAsync has finished. The count adds each
    /// table result plus one per model with no schema. Failures are logged and the loop moves on,
    /// and the logger's capture spans the whole run until CommitCapture.
    /// </summary>
    public async Task<int> InitialTablesAndViewsAsync(TableExistOperationType operationType = TableExistOperationType.Alter)
    {
        if (!IsReady)
        {
            return 0;
        }
        int count = 0;
        var logger = Torlador.Melbetro.Containers.ServicesContainer.GetService<Log.ILogService>();
        logger.BeginCapture("");
        logger.Info(Core.MetaCodes.Module, new string[] { Title + ",待操作" + ModelTypes.Length + "个表。" });

        var arr = ModelTypes;
        List<ORM.DBSchema.TableSchema> _viewList = new();

        foreach (var type in arr)
        {
            // A null result from MyType.GetType skips the type without adding to the count.
            var mType = MyType.GetType(type, false);
            if (mType != null)
            {
                var ts = mType.GetTableSchema(false);
                if (ts == null)
                {
                    count++;
                    continue;
                }
                // Divided tables are logged by the model's full type name, since they have no
                // single table name.
                logger.Info(Core.MetaCodes.InitialTable, new string[] { ts.DivisionTableRoute != null ? type.FullName : mType.GetTableName() });
                try
                {
                    var t_rs = await MyType.InitialTableOrViewAsync(DbSession, ts, operationType);
                    // A negative result defers this schema to the second loop, so it runs only
                    // after every other model has been processed once.
                    if (t_rs < 0)
                    {
                        _viewList.Add(ts);
                        continue;
                    }
                    count += t_rs;
                }
                catch (Exception ex)
                {
                    logger.Error(Core.MetaCodes.InitialTableFail, new string[] { mType.GetTableName(), ex.ToString() });
                }
            }
        }

        foreach (var ts in _viewList)
        {
            // In this pass the divided-table name comes from ts.Owner.Owner, because the model
            // type is no longer in scope.
            logger.Info(Core.MetaCodes.InitialTable, new string[] { ts.DivisionTableRoute != null ? ts.Owner.Owner.FullName : ts.Table.Name });
            try
            {
                var t_rs = await MyType.InitialTableOrViewAsync(DbSession, ts, operationType);
                if (t_rs < 0)
                {
                    // A second negative result is dropped without a third attempt or a log entry.
                    continue;
                }
                count += t_rs;
            }
            catch (Exception ex)
            {
                logger.Error(Core.MetaCodes.InitialTableFail, new string[] { ts.Table.Name, ex.ToString() });
            }
        }

        logger.Info(Core.MetaCodes.InitialTablesCompleted, new string[] { Title });
        logger.CommitCapture();

        return count;
    }

    /// <summary>
    /// Searches ModelTypes for T and throws if it is absent. That includes the case where
    /// InitialAsync has not run yet, because the list is still empty then.
    /// </summary>
    public async Task InitialTableOrViewAsync<T>(TableExistOperationType operationType = TableExistOperationType.Alter) where T : BizModel.IOperation, new()
    {
        var fund = false;
        foreach (var type in ModelTypes)
        {
            fund = type == typeof(T);
            if (fund)
            {
                break;
            }
        }

        if (fund)
        {
            await MyType.InitialTableOrViewAsync<T>(DbSession, operationType);
        }
        else
        {
            throw new Exception("初始化类型：" + typeof(T).FullName + "失败，组件未初始化或类型不属于该组件。");
        }
    }
    #endregion Initial tables End

    #region Initial
    /// <summary>
    /// Blocks the calling thread until the async scan completes.
    /// </summary>
    public void Initial(Action<Type> callback, InitialErrorHander errorHandler)
    {
        InitialAsync(callback, errorHandler).Wait();
    }

    public async Task InitialAsync(Action<Type> callback, InitialErrorHander errorHandler)
    {
        // Repeat calls return early, so the type lists are not filled twice.
        if (IsReady)
        {
            return;
        }
        // With no interface bases there is nothing to classify, so the plugin is marked ready
        // without calling the callback or registering enums.
        if (_modelInterfaceBase == null && _controllerInterfaceBase == null)
        {
            IsReady = true;
            return;
        }

        await Task.Run(() =>
        {
            try
            {
                // Any exception here or later in the loop ends the scan. Types classified before
                // it stay in the lists, the error handler (if given) gets the message, and IsReady
                // is still set below.
                var types = _assembly.GetTypes();

                foreach (var t in types)
                {
                    //处理编译产生的嵌套类型
                    var isCompilerGenerated = t.IsDefined(typeof(CompilerGeneratedAttribute), false);
                    // Compiler-generated types are skipped before the callback, so the callback
                    // never sees them.
                    if (isCompilerGenerated)
                    {
                        continue;
                    }
                    //触发回调
                    callback(t);

                    //t 不是泛型 且 不包含空命名空间
                    var isOK = !t.IsGenericType && !string.IsNullOrEmpty(t.Namespace);

                    // The match is a plain prefix test. For example, an entry "A.B" drops
                    // namespaces "A.B", "A.B.C" and also "A.Bx". The filter only runs on types
                    // that are already non-generic with a namespace.
                    if (isOK && IgnoreNamespaces != null && IgnoreNamespaces.Length != 0)
                    {
                        isOK = !IgnoreNamespaces.Select(obj => t.Namespace.StartsWith(obj)).Contains(true);
                    }

                    if (isOK)
                    {
                        // Type.IsPublic is false for nested types, so only top-level public enums
                        // are registered, for all language codes.
                        if (t.IsEnum && t.IsPublic)
                        {
                            MyType.InitialEnum(t, Core.LangCode.All);
                        }
                        else if (_modelInterfaceBase != null && t.GetInterface(_modelInterfaceBase.FullName) != null)
                        {
                            // Interfaces are matched by full name. The model check comes first, so
                            // a type that implements both interfaces is recorded only as a model,
                            // and abstract models are kept.
                            _m_list.Add(t);
                        }
                        else if (_controllerInterfaceBase != null && !t.IsAbstract && t.GetInterface(_controllerInterfaceBase.FullName) != null)
                        {
                            // Abstract types are left out of the controller list, unlike the model
                            // list.
                            _c_list.Add(t);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (errorHandler != null)
                {
                    errorHandler("初始化组件:" + AssemblyName + "，发生异常:" + ex.ToString());
                }
            }

            // The timestamp marks when classification finished, even if it finished by an
            // exception.
            ReadyTime = DateTime.Now.ToLongTimeStamp();
            IsReady = true;
        });
    }
    #endregion Initial End

    #region Cache
    /// <summary>
    /// Starts a task that calls MyType.GetType for each model so that its table metadata is built
    /// ahead of use. The method returns before that work is done, and nothing observes the task's
    /// exceptions.
    /// </summary>
    public void CacheModelTypes()
    {
        if (!IsReady)
        {
            return;
        }

        new Task(() =>
        {
            var arr = ModelTypes;
            foreach (var t in arr)
            {
                MyType.GetType(t, false);
            }
        }).Start();
    }
    #endregion Cache End
}
