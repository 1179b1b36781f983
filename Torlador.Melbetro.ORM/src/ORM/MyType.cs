/*
 * Resolves model types that implement IOperation into cached IMyType metadata objects, and routes
 * typed reads, saves, deletes, table and view creation, enum lookups and service registration
 * through them. GetType(Type) is the core: it checks a local dictionary of system types, then a
 * business dictionary, then the IMyTypeCacheService, and only then builds a new MyType<T> by
 * reflection and registers it. Every generic data method first resolves GetType<T>() and then
 * delegates to the returned metadata object, so the first data call for a type also builds its
 * metadata. The log and cache services are fetched from ServicesContainer and used without null
 * checks on several paths, so they need to be registered before types are resolved or assemblies
 * scanned.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Collections.Generic;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Relations;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Extensions;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 业务类型服务类
    /// </summary>
    /// <remarks>
    /// 此类型作为：“工厂模式”、“外观模式”、“代理模式”实现
    /// </remarks>
    public static class MyType
    {
        /// <summary>
        /// 表名与Hash映射缓存
        /// </summary>
        static ConcurrentDictionary<string, string> _cache_tablename_mapping = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 缓存本地应用程序集中实现了IOperation接口的类型
        /// </summary>
        static ConcurrentDictionary<string, IMyType> _cache_local_mytype = new ConcurrentDictionary<string, IMyType>();

        /// <summary>
        /// 非全局类缓存
        /// </summary>
        static ConcurrentDictionary<string, IMyType> _hashtable_biz_mytype = new ConcurrentDictionary<string, IMyType>();

        /// <summary>
        /// 项目标识
        /// </summary>
        /// <remarks>
        /// 此标识为当前执行程序主入口的命名空间第一段名称，如：Torlador.Melbetro.WebApp的项目标识为：Torlador
        /// </remarks>
        public static string ProjectId => ServicesContainer.ProjectId;

        #region 缓存系统临时类型

        /// <summary>
        /// 在本地缓存系统Model类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IMyType<T> CacheSystemTypeInLocal<T>() where T : IOperation, new()
        {
            // Types are keyed by the XxHash32 of their full name formatted with "X", i.e.
            // uppercase hex without leading zeros, so a hash of 0x00AB12CD becomes "AB12CD".
            // GetType(Type) builds the same key and reads this cache first, so a type stored here
            // is found there before any other source.
            Type type = typeof(T);
            var hashFullName = type.FullName.GetXxHash32().ToString("X");
            // A hit returns the instance made by an earlier call for the type with this key; that
            // instance was created as MyType<T> for it.
            if (_cache_local_mytype.ContainsKey(hashFullName))
            {
                return (IMyType<T>) _cache_local_mytype[hashFullName];
            }
            // Built with the parameterless constructor and without an isDebug argument; unlike
            // GetType(Type), this method does not add the instance to the IMyTypeCacheService, so
            // it is not among the results of GetAll and ClearCache leaves it in place.
            object obj = Activator.CreateInstance(typeof(MyType<>).MakeGenericType(type));
            // TryAdd keeps whichever instance was stored first; if two threads miss the cache
            // together, each still returns the instance it built itself.
            _cache_local_mytype.TryAdd(hashFullName, (IMyType) obj);
            ITable table = ((ITypeOperation) obj).GetITable();
            if (table != null)
            {
                // Only memory and temporary tables get a name entry, which is what lets
                // GetTypeByTableName find them; the name is lowercased, so "TmpOrder" and
                // "tmporder" map to the same hash, and TryAdd keeps the first type stored for a
                // name.
                if (table.ObjectType == DbObjectType.Memory || table.ObjectType == DbObjectType.Temporary)
                {
                    _cache_tablename_mapping.TryAdd(table.Name.ToLower(), hashFullName);
                }
            }

            return (IMyType<T>) obj;
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 异步缓存程序集中的业务类型
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="filePath"></param>
        public static void AsyncCacheModelTypes(string assemblyName, string filePath)
        {
            // The scan runs on a separate thread that nobody joins. The caller returns at once;
            // exceptions thrown there, including the argument checks, are logged under S2002 (when
            // a log service is registered) and never reach the caller.
            var thds = new System.Threading.Thread(() =>
            {
                try
                {
                    CacheModelTypes(assemblyName, filePath);
                }
                catch (System.Exception e)
                {
                    // The null-conditional only covers a missing log service; only the exception
                    // message, not its stack trace, is logged.
                    ServicesContainer.GetService<ILogService>(LogService.Default)?
                        .Error(MetaCodes.S2002, assemblyName, e.Message, "");
                }
            });
            // A new Thread is a foreground thread by default, so the process does not exit until
            // the scan has finished.
            thds.Start();
        }

        /// <summary>
        /// 缓存程序集中的业务类型
        /// </summary>
        /// <param name="assemblyName">程序集名称</param>
        /// <param name="filePath">不带文件名的完整文件路径</param>
        public static void CacheModelTypes(string assemblyName, string filePath)
        {
            // Both arguments are required even when the assembly is already loaded and filePath is
            // never used.
            if (string.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentNullException("assemblyName", "确认配置文件中是否配置assemblyName属性");
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath", "确认配置文件中是否配置filePath属性");
            }
            // 当前应用程序的程序集
            Assembly assembly = null;
            Assembly[] arry = AppDomain.CurrentDomain.GetAssemblies();
            // 通过应用程序程序集名称检索
            foreach (Assembly item in arry)
            {
                // A loaded assembly's FullName looks like "Shop.Models, Version=...,
                // Culture=neutral"; the part before the first comma is the simple name, and both
                // sides are lowercased, so "shop.models" matches "Shop.Models".
                var name = item.FullName.Split(',')[0];
                if (assemblyName.ToLower().Equals(name.ToLower()))
                {
                    assembly = item;
                    break;
                }
            }

            // The file at filePath is loaded only when no loaded assembly matches;
            // Assembly.LoadFrom throws if it cannot load the file, which ends this method before
            // any type is cached.
            if (assembly == null)
            {
                // 不存在则加载程序集
                assembly = Assembly.LoadFrom(filePath);
            }

            if (assembly != null)
            {
                // The logger is used here without a null check; BeginCapture and CommitCapture
                // bracket every log entry written during the scan.
                var logger = ServicesContainer.GetService<ILogService>(LogService.Default);
                logger.BeginCapture("");
                var modules = assembly.GetModules();
                foreach (Module module in modules)
                {
                    Type[] types = Array.Empty<Type>();
                    try
                    {
                        // When some types in a module fail to load,
                        // ReflectionTypeLoadException.Types still holds the ones that loaded, with
                        // null in the failed slots; the scan goes on with those and logs the
                        // module once.
                        types = module.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // 加载模块类型异常
                        types = e.Types;
                        logger.Error(MetaCodes.S2002, module.Name, e.Message, "");
                    }
                    foreach (var type in types)
                    {
                        // Null entries come from that partial load.
                        if (type == null) continue;
                        // Generic types are skipped because GetType(Type) returns null for them
                        // and builds nothing.
                        if (type.IsGenericType) continue;
                        // GetInterface also finds interfaces reached through a base class or
                        // another interface, so indirect implementers of IOperation are included.
                        if (type.GetInterface(typeof(IOperation).FullName) == null) continue;
                        try
                        {
                            // Called only for its side effect of building and caching the
                            // metadata; the result is discarded.
                            GetType(type);
                        }
                        catch (System.Exception e)
                        {
                            // A failure for one type is logged with the full exception text and
                            // the scan moves on to the next type.
                            logger.Error(MetaCodes.S2009, type.FullName, e.ToString());
                        }
                    }
                }

                logger.CommitCapture();
            }
        }
        #endregion

        #region GetType 方法

        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <remarks>
        /// 清除所有“IMyType<T>”缓存
        /// </remarks>
        public static void ClearCache()
        {
            // Only the service cache and the business dictionary are emptied; types stored by
            // CacheSystemTypeInLocal and the table-name map survive, so GetType still returns
            // those system types afterwards.
            ServicesContainer.GetService<IMyTypeCacheService>().RemoveAll();
            _hashtable_biz_mytype.Clear();
        }

        /// <summary>
        /// 获取所有原型类型
        /// </summary>
        /// <returns></returns>
        public static IMyType[] GetAll()
        {
            // Returns whatever the IMyTypeCacheService holds; GetType(Type) adds the types it
            // builds there, while CacheSystemTypeInLocal does not.
            var cacheService=ServicesContainer.GetService<IMyTypeCacheService>();
            return cacheService.GetAll();
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        /// <param name="owner">具有模型行为的类型</param>
        /// <param name="isDebug">系统调用时，指示是否日志记录类型验证过程</param>
        /// <returns></returns>
        public static IMyType GetType(Type owner, bool isDebug = false)
        {
            // Lookup order is local system cache, business dictionary, service cache, then a new
            // instance; hits in the first two return at once, with no logging, owner binding or
            // exception handling.
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            IMyType myType = null;
            // Same key format as CacheSystemTypeInLocal, so both methods read one shared set of
            // system types.
            var hashFullName = owner.FullName.GetXxHash32().ToString("X");
            if (_cache_local_mytype.ContainsKey(hashFullName))
            {
                myType = _cache_local_mytype[hashFullName];
            }

            if (myType != null)
            {
                return myType;
            }

            // Entries in this dictionary are added further down under the metadata object's Code,
            // which GetTypeByCode also reads.
            if (_hashtable_biz_mytype.ContainsKey(hashFullName))
            {
                myType = _hashtable_biz_mytype[hashFullName];
            }

            if (myType != null)
            {
                return myType;
            }
            ILogService logger = ServicesContainer.GetService<ILogService>(LogService.Default);
            // Capture starts only after both local caches miss, so cache hits write no log
            // entries.
            logger.BeginCapture("");
            if (isDebug)
            {
                logger.Debug(MetaCodes.Debug_GetMyType, "Type:" + owner.FullName);
            }

            // A type that does not implement IOperation, or any generic type, open or closed,
            // yields null instead of an exception; with isDebug the reason is logged.
            if (owner.GetInterface(typeof(IOperation).FullName) == null)
            {
                if (isDebug)
                {
                    logger.Debug(MetaCodes.Debug_GetMyType,
                        $"Add MyType({owner.FullName}) to cache Failed, not implemented interface IOperation.");
                }

                return null;
            }

            if (owner.IsGenericType)
            {
                if (isDebug)
                {
                    logger.Debug(MetaCodes.Debug_GetMyType,
                        $"Add MyType({owner.FullName}) to cache Failed, Is Generic Type.");
                }

                return null;
            }

            //系统级缓存获取
            var iCacheSrevice = ServicesContainer.GetService<IMyTypeCacheService>();
            if (iCacheSrevice != null)
            {
                // The service cache is queried by full name; a hit there avoids building a second
                // instance.
                myType = iCacheSrevice.GetByFullName(owner.FullName);
            }

            if (myType == null)
            {
                var ci = owner.GetConstructor(Type.EmptyTypes);
                // MyType<T> requires T to have a public parameterless constructor, so a type
                // without one is reported under S2000 instead of built; myType then stays null
                // unless Submit throws.
                if (ci == null || !ci.IsPublic)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S2000, owner.FullName)
                        .Submit(OperationType.CommitAndError);
                }
                else
                {
                    try
                    {
                        // isDebug is passed as the constructor argument, so MyType<T> is built
                        // through its constructor taking that flag.
                        myType = (IMyType) Activator.CreateInstance(typeof(MyType<>).MakeGenericType(owner), isDebug);
                        // 添加到系统缓存
                        iCacheSrevice.Add(owner.TypeGuid().ToString(), owner.FullName, myType);
                        _hashtable_biz_mytype.TryAdd(((ITypeOperation) myType).Code, myType);
                    }
                    catch (System.Exception e)
                    {
                        // Activator wraps exceptions thrown by the constructor in
                        // TargetInvocationException; the full text of whatever was caught is
                        // submitted under S2001.
                        new ExceptionHook<MetaCodes>(MetaCodes.S2001, owner.FullName, e.ToString())
                            .Submit(OperationType.CommitAndError);
                    }
                }
            }
            // An instance taken from the service cache can come back without an owner; binding it
            // here ties the returned metadata to the requested Type.
            if (myType != null && ((ITypeOperation) myType).Owner == null)
            {
                myType.SetOwner(owner);
            }

            // 异步处理异常
            var hander = ServicesContainer.GetService<IExceptionService>();
            // A missing exception service is logged as S9999 with the interface name, and the
            // lookup still returns its result.
            if (hander == null)
            {
                logger.Error(MetaCodes.S9999, typeof(IExceptionService).FullName);
            }
            else
            {
                // The callback receives the pending exception list; a non-empty list is logged
                // under S2010 with its count, and the result's flag is true exactly when the list
                // is non-empty.
                hander.HandleAsync((list) =>
                {
                    if (list.Length > 0)
                    {
                        logger.Info(MetaCodes.S2010, owner.FullName, list.Length.ToString());
                    }

                    return new ExceptionHandleResult(list.Length > 0, null);
                });
            }
            // Ends the capture begun after the cache misses, covering the debug trace and any
            // S9999 entry.
            logger.CommitCapture();
            return myType;
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        /// <param name="typeName">具有模型行为的类型名</param>
        /// <param name="submitError">提交错误</param>
        /// <returns></returns>
        public static IMyType GetType(string typeName, bool submitError = true)
        {
            // 全局检索
            Type type = ServicesContainer.FindTypeInGlobal(typeName);
            // submitError only decides whether an unknown name is logged as S2004; either way an
            // unknown name yields null.
            if (type == null && submitError)
            {
                new LogHook<MetaCodes>(MetaCodes.S2004, typeName).Error();
                return null;
            }

            if (type == null)
            {
                return null;
            }

            // A found type is resolved through GetType(Type) with isDebug left false.
            return GetType(type);
        }

        public static IMyType GetTypeByCode(string typeCode, bool submitError = true)
        {
            // The code is upper-cased before lookup, so "ab12cd" and "AB12CD" find the same entry
            // as long as stored codes are upper case.
            var key = typeCode.ToUpper();
            if (_hashtable_biz_mytype.ContainsKey(key))
            {
                return _hashtable_biz_mytype[key];
            }

            var iCacheSrevice = ServicesContainer.GetService<IMyTypeCacheService>();
            // Falls back to the service cache, using the upper-cased code as the full name to look
            // up; the service is used without a null check, and null comes back when neither
            // source has the key.
            if (iCacheSrevice.ContainsByFullName(key))
            {
                return iCacheSrevice.GetByFullName(key);
            }

            return null;
        }

        /// <summary>
        /// 获取类型下的特性对象
        /// </summary>
        /// <param name="t"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetTypeAttribute<T>(System.Type t) where T : System.Attribute
        {
            // inherit is false, so attributes declared only on base classes are not found; the
            // first match is returned, and null when there is none.
            object[] objs = t.GetCustomAttributes(typeof(T), false);
            return objs.Length > 0 ? (objs[0] as T) : default(T);
        }

        /// <summary>
        /// 用表名获取类型
        /// </summary>
        /// <param name="key">表名称</param>
        /// <returns></returns>
        public static IMyType GetTypeByTableName(string key)
        {
            // Only memory and temporary tables registered by CacheSystemTypeInLocal resolve here;
            // the name is lowercased before lookup, and key must not be null because ToLower is
            // called on it.
            return _cache_tablename_mapping.ContainsKey(key.ToLower())
                ? _cache_local_mytype[_cache_tablename_mapping[key.ToLower()]]
                : null;
        }

        #endregion
        
        #region MyType<T> 方法

        /// <summary>
        /// 初始化业务类型
        /// </summary>
        /// <typeparam name="T">变量类型</typeparam>
        /// <remarks>
        /// 初始化类型的元模型
        /// </remarks>
        public static void InitialType<T>() where T : IOperation, new()
        {
            // Forces the metadata for T to be built and cached ahead of first use; the result is
            // discarded.
            var _ = GetType<T>();
        }


        /// <summary>
        /// 获取类型
        /// </summary>
        /// <typeparam name="T">原型类型</typeparam>
        /// <param name="isDebug">系统调用时，指示是否日志记录类型验证过程</param>
        /// <returns></returns>
        public static IMyType<T> GetType<T>(bool isDebug = false) where T : IOperation, new()
        {
            // Null comes back when GetType(Type) declines the type, e.g. because T is generic or
            // its construction failed and the submitted hook did not throw.
            IMyType myType = MyType.GetType(typeof(T), isDebug);
            if (myType == null)
            {
                return null;
            }

            return (IMyType<T>) myType;
        }

        /// <summary>
        /// 获取读数据业务实现类
        /// </summary>
        /// <param name="dbSession"></param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IDBReportService<T> GetReportService<T>(IDBSession dbSession,
            string tableNameSuffix = "") where T : IOperation, new()
        {
            // Each call builds a new service bound to the given session and suffix; nothing is
            // cached.
            return new ReportService<T>(dbSession, tableNameSuffix);
        }

        public static IDBReportService GetReportService(IDBSession dbSession)
        {
            return new DBReportService(dbSession);
        }

        /// <summary>
        /// 获取数据操作器
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="usingParameter">使用SQL参数传值</param>
        /// <param name="key">缓存唯一标识</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IDBOperator<T> GetDBOperator<T>(IDBSession dbSession, string tableNameSuffix = "",
            string key = null, bool usingParameter = true) where T : IOperation, new()
        {
            // A new operator per call; session, suffix, key and the parameter flag are passed
            // through unchanged.
            return new DBOperator<T>(dbSession, tableNameSuffix, key, usingParameter);
        }

        /// <summary>
        /// 获取数据操作器
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="usingParameter">使用SQL参数传值</param>
        /// <param name="key">缓存唯一标识</param>
        /// <param name="modelType"></param>
        /// <returns></returns>
        public static IDBOperator GetDBOperator(IDBSession dbSession, IMyType modelType, string tableNameSuffix = "",
            string key = null, bool usingParameter = true)
        {
            return new DBOperator(dbSession, modelType, tableNameSuffix, key, usingParameter);
        }

        #region 系统级线程阻塞式方法

        /// <summary>
        /// 获取唯一对象
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="key"></param>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableNameSuffixList">列表中多个子表后缀的代表的表将查询后进行合并集</param>
        /// <returns></returns>
        public static T GetObject<T>(IDBSession dbSession, IDataOwner owner, string key, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            // Only a null or empty key is rejected here; the session is passed on unchecked.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key), "参数key值不允许为空");
            }

            return GetType<T>().GetObject(dbSession, owner, key, tableNameSuffixList);
        }

        /// <summary>
        /// 获取对象列表，带筛选的
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="expression">lambda表达式，查询条件</param>
        /// <param name="tableNameSuffixList">列表中多个子表后缀的代表的表将查询后进行合并集</param>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>数组</returns>
        public static T GetObject<T>(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            // All matching rows are fetched and only the first is kept; with no match the result
            // is default(T), which is null for reference types.
            var array = GetType<T>().GetObjects(dbSession, owner, expression, tableNameSuffixList);
            if (array.Length == 0)
            {
                return default(T);
            }

            return array[0];
        }

        /// <summary>
        /// 获取对象列表，带筛选的
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="expression">lambda表达式，查询条件</param>
        /// <param name="tableNameSuffixList">列表中多个子表后缀的代表的表将查询后进行合并集</param>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>数组</returns>
        public static T[] GetObjects<T>(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList)
            where T : IOperation, new()
        {
            // Only the session is validated here; owner and expression go on unchecked to the
            // metadata object.
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }

            return GetType<T>().GetObjects(dbSession, owner, expression, tableNameSuffixList);
        }

        /// <summary>
        /// 获取对象数组，带排序的
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="expression">lambda表达式，查询条件</param>
        /// <param name="orderBy">LambdaExpression 表达式 排序key</param>
        /// <param name="type">排序方式</param>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>数组</returns>
        public static T[] GetObjects<T, T1>(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression,
            Expression<Func<T, T1>> orderBy, SortType type = SortType.DESC)
            where T : IOperation, new()
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }

            // Sort order defaults to DESC when not given.
            return GetType<T>().GetObjects(dbSession, owner, expression, orderBy, type);
        }

        /// <summary>
        /// 获取对象数组，带排序的
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="expression">lambda表达式，查询条件</param>
        /// <param name="orderBy">LambdaExpression 表达式 排序key</param>
        /// <param name="limit">数组长度</param>
        /// <param name="offset">起始位置</param>
        /// <param name="type">排序方式</param>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>数组</returns>
        public static T[] GetObjects<T, T1>(IDBSession dbSession, IDataOwner owner, Expression<Func<T, bool>> expression,
            Expression<Func<T, T1>> orderBy, SortType type, int limit, int offset = 0) where T : IOperation, new()
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }

            // limit and offset pass through unchanged; with offset 0 by default, e.g. limit 20 and
            // offset 40 asks for the third page of 20 rows.
            return GetType<T>().GetObjects(dbSession, owner, expression, orderBy, type, limit, offset);
        }

        /// <summary>
        /// 保存对象数组
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="list"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T[] SaveObjects<T>(IDBSession dbSession, IDataOwner owner, params T[] list)
            where T : IOperation, new()
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }

            // The fixed true argument is handed to IMyType<T>.SaveObjects as is, and the array it
            // returns is the result.
            return GetType<T>().SaveObjects(dbSession, owner, true, list);
        }

        /// <summary>
        /// 保存数据对象
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="obj"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T SaveObject<T>(IDBSession dbSession, IDataOwner owner, T obj) where T : IOperation, new()
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }

            // The last argument is passed as null.
            return GetType<T>().SaveObject(dbSession, owner, obj, null);
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="obj"></param>
        /// <param name="type"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static int DeleteObject<T>(IDBSession dbSession, IDataOwner owner, T obj, DeleteType type = DeleteType.Logic) where T : IOperation, new()
        {
            // Goes through the non-generic IMyType to delete by key; obj must not be null because
            // its Key is read, and the delete type defaults to Logic.
            return ((IMyType) GetType<T>()).DeleteObject(dbSession, owner, obj.Key, type);
        }

        /// <summary>
        /// 删除多个对象
        /// </summary>
        /// <param name="dbSession">数据库会话</param>
        /// <param name="owner">数据拥有者</param>
        /// <param name="objs"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static int DeleteObjects<T>(IDBSession dbSession, IDataOwner owner, params T[] objs)
            where T : IOperation, new()
        {
            // An empty array returns 0 without resolving the type or touching the session.
            if (objs.Length == 0) return 0;
            List<string> keys=new List<string>();
            foreach (var obj in objs)
            {
                keys.Add(obj.Key);
            }
            // The captured key list turns the condition into a membership test: objects keyed "A"
            // and "B" give obj => ["A","B"].Contains(obj.Key), which the query layer receives as a
            // Contains call on that list.
            Expression<Func<T, bool>> expression = obj => keys.Contains(obj.Key);
            // No delete type is passed here, so the default of the metadata object's DeleteObjects
            // applies.
            return GetType<T>().DeleteObjects(dbSession, owner, expression);
        }

        #endregion

        #region 枚举

        /// <summary>
        /// 初始化枚举类型
        /// </summary>
        /// <param name="lang">语言</param>
        /// <typeparam name="T">枚举类型</typeparam>
        public static void InitialEnum<T>(LangCode lang = LangCode.zh_CN) where T : struct
        {
            // Enum handling is delegated to EnumsContainer; the language defaults to zh_CN.
            EnumsContainer.InitialEnum<T>(lang);
        }

        /// <summary>
        /// 初始化枚举类型
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="lang">语言</param>
        public static void InitialEnum(Type type, LangCode lang = LangCode.zh_CN)
        {
            EnumsContainer.InitialEnum(type, lang);
        }

        /// <summary>
        /// 获取枚举项列表
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <returns></returns>
        public static EnumTypeItem[] GetEnumItems<T>() where T : struct
        {
            return EnumsContainer.GetEnumItems<T>();
        }

        /// <summary>
        /// 获取枚举项列表
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <returns></returns>
        public static EnumTypeItem[] GetEnumItems(Type type)
        {
            return EnumsContainer.GetEnumItems(type);
        }

        /// <summary>
        /// 获取枚举项
        /// </summary>
        /// <param name="value">枚举值</param>
        /// <param name="lang">语言</param>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <returns></returns>
        public static EnumTypeItem GetEnumItem<T>(T value, LangCode lang = LangCode.zh_CN) where T : struct
        {
            return EnumsContainer.GetEnumItem<T>(value, lang);
        }

        /// <summary>
        /// 获取枚举类型
        /// </summary>
        /// <param name="typeName">枚举类型名</param>
        /// <param name="lang">语言</param>
        /// <returns></returns>
        public static EnumType GetEnumType(string typeName, LangCode lang = LangCode.zh_CN)
        {
            return EnumsContainer.GetEnumType(typeName, lang);
        }

        /// <summary>
        /// 获取枚举类型
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="lang">语言</param>
        /// <returns></returns>
        public static EnumType GetEnumType(Type type, LangCode lang = LangCode.zh_CN)
        {
            // Looks up by the type's full name, so it reaches the same entries as the string
            // overload; type must not be null.
            return EnumsContainer.GetEnumType(type.FullName, lang);
        }

        /// <summary>
        /// 获取所有枚举类型
        /// </summary>
        /// <returns></returns>
        public static EnumType[] GetEnumTypes()
        {
            return EnumsContainer.GetEnumTypes();
        }

        #endregion

        #region 数据库视图模型的初始化

        /// <summary>
        /// DB视图的初始化
        /// </summary>
        /// <param name="dbSession"></param>
        /// <param name="operationType">操作类型</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <typeparam name="T"></typeparam>
        public static async Task<int> InitialTableOrViewAsync<T>(this IDBSession dbSession,
            TableExistOperationType operationType = TableExistOperationType.Alter, string tableNameSuffix = "")
            where T : IOperation, new()
        {
            // A null from GetType<T>() stays null through the interface cast, so the check below
            // catches it.
            ITypeOperation myType = (ITypeOperation) GetType<T>();
            if (myType == null)
            {
                throw new System.Exception("获取MyType失败");
            }
            // A missing schema is an error here, while the schema overload returns 0 for a schema
            // without a table.
            var tableSchema = myType.GetTableSchema();
            if (tableSchema == null)
            {
                throw new System.Exception("获取TableSchema失败");
            }
            return await InitialTableOrViewAsync(dbSession, tableSchema, operationType , tableNameSuffix);
        }

        /// <summary>
        /// DB视图的初始化
        /// </summary>
        /// <param name="dbSession"></param>
        /// <param name="myType">类型元模型</param>
        /// <param name="operationType">操作类型</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        public static async Task<int> InitialTableOrViewAsync(IDBSession dbSession,
            IMyType myType, 
            TableExistOperationType operationType = TableExistOperationType.Alter, string tableNameSuffix = "")
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }
            // The cast is unconditional, so myType must be a metadata object that also implements
            // ITypeOperation.
            ITypeOperation myOtherType = (ITypeOperation) myType;
            var tableSchema = myOtherType.GetTableSchema();
            if (tableSchema == null)
            {
                throw new System.Exception("获取TableSchema失败");
            }
            return await InitialTableOrViewAsync(dbSession, tableSchema, operationType , tableNameSuffix);
        }
        /// <summary>
        /// DB视图的初始化
        /// </summary>
        /// <param name="dbSession"></param>
        /// <param name="tableSchema">表结构</param>
        /// <param name="operationType">操作类型</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        public static async Task<int> InitialTableOrViewAsync(IDBSession dbSession,
            TableSchema tableSchema, 
            TableExistOperationType operationType = TableExistOperationType.Alter, string tableNameSuffix = "")
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession), "数据库驱动不允许为null");
            }

            if (tableSchema == null)
            {
                throw new ArgumentNullException(nameof(tableSchema), "TableSchema不允许为null");
            }
            // The create calls are synchronous, so they run on a thread-pool task and the caller
            // awaits the resulting count.
            return await Task.Run(() =>
            {
                // result stays 0 when the schema has no table, when a view is neither a join view
                // nor a union view, or when a create call fails and its hook returns.
                var result = 0;
                if (tableSchema == null || tableSchema.Table == null)
                {
                    return result;
                }

                if (tableSchema.Table.IsView)
                {
                    if (tableSchema.Table is JoinViewAttribute jView)
                    {
                        try
                        {
                            // A join view is built from the schema alone; tableNameSuffix is not
                            // passed to views.
                            result = dbSession.CreateView(tableSchema, operationType);
                        }
                        catch (System.Exception e)
                        {
                            // 数据库视图创建异常
                            new ExceptionHook<MetaCodes>(MetaCodes.S1008, e.ToString())
                                .Submit(OperationType.CommitAndError);
                        }
                    }

                    if (tableSchema.Table is UnionViewAttribute uView)
                    {
                        // Union members are the registered types whose BaseType is the type owning
                        // this schema; GetAll only sees the service cache, so a subclass not yet
                        // resolved by GetType is not a member.
                        IMyType[] items = GetAll().Where(obj =>
                                ((ITypeOperation) obj).BaseType != null && ((ITypeOperation) obj).BaseType == tableSchema.Owner.Owner)
                            .ToArray();
                        List<ITable> itables = new List<ITable>();
                        foreach (var child in items)
                        {
                            itables.Add(((ITypeOperation) child).GetITable());
                        }

                        // Every member table must already exist; e.g. with members OrderA and
                        // OrderB where only OrderA's table exists, no view is created, OrderB's
                        // table name is reported, and -1 is returned.
                        var innerItems = itables.Where(p => p.TableExists == false).ToArray();
                        if (innerItems.Length == 0)
                        {
                            try
                            {
                                result = dbSession.CreateView(tableSchema, itables.ToArray(), operationType);
                            }
                            catch (System.Exception e)
                            {
                                // 数据库视图创建异常
                                new ExceptionHook<MetaCodes>(MetaCodes.S1008, $"数据库视图（{tableSchema.Table.Name}）创建失败：{e.ToString()}")
                                    .Submit(OperationType.CommitAndError);
                            }
                        }
                        else
                        {
                            // 数据库视图创建异常
                            new ExceptionHook<MetaCodes>(MetaCodes.S1008,
                                    $"数据库视图（{tableSchema.Table.Name}）创建失败，请延时后再操作，因为以下子表不存在：{string.Join(',', innerItems.Select(p => p.Name).ToArray())}")
                                .Submit(OperationType.CommitAndError);
                            // -1 sets this case apart from 0, which covers a creation failure or
                            // no work done.
                            result = -1;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Tables, unlike views, receive tableNameSuffix, so the same schema can be
                        // created under a suffixed table name.
                        result = dbSession.CreateTable(tableSchema, tableNameSuffix, operationType);
                    }
                    catch (System.Exception e)
                    {
                        new ExceptionHook<MetaCodes>(MetaCodes.S1009, ((ITypeOperation) tableSchema.Owner).Owner.FullName, e.ToString())
                            .Submit(OperationType.CommitAndError);
                    }
                    // The schema sync runs after CreateTable whether or not creation succeeded, as
                    // long as the failure hook returned.
                    dbSession.SynchroDbSchema(tableSchema, tableNameSuffix);
                }

                return result;
            });
        }

        #endregion

        #endregion

        /// <summary>
        /// 获取扩展模型
        /// </summary>
        /// <param name="expression">动态类型的获取对象数组的条件表达式</param>
        /// <returns></returns>
        public static IExpression GetWhereConditionExpression(LambdaExpression expression)
        {
            // A null expression yields null rather than an empty condition.
            if (expression == null)
            {
                return null;
            }
            return expression.GetWhereCondition();
        }

        #region 服务

        /// <summary>
        /// 获取服务对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetService<T>() where T : IService
        {
            // Resolves straight from ServicesContainer.
            return ServicesContainer.GetService<T>();
        }

        /// <summary>
        /// 添加服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void AddService<T>() where T : class, IService, new()
        {
            // T is created once through its parameterless constructor and registered as that
            // instance.
            ServicesContainer.AddServices((IService) Activator.CreateInstance<T>());
        }

        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="services"></param>
        public static void AddServices(params IService[] services)
        {
            ServicesContainer.AddServices(services);
        }


        /// <summary>
        /// 添加服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void AddModeAOPService<T>() where T : class, IModelAopService, new()
        {
            // AOP services are added to the registered IModelAopFactoryService, which must exist,
            // rather than to the container itself.
            GetService<IModelAopFactoryService>().AddInnerServices(new[] {(IModelAopService) Activator.CreateInstance<T>()});
        }

        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="aopServices"></param>
        public static void AddModeAOPServices(params IModelAopService[] aopServices)
        {
            GetService<IModelAopFactoryService>().AddInnerServices(aopServices);
        }

        /// <summary>
        /// 添加服务提供者
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void AddLogProvider<T>() where T : class, ILogServiceProvider, new()
        {
            // Providers join the registered log service's inner list; the log service must already
            // be registered.
            GetService<ILogService>().AddInnerServices(new[] {(ILogServiceProvider) Activator.CreateInstance<T>()});
        }

        /// <summary>
        /// 添加服务提供者
        /// </summary>
        /// <param name="providers"></param>
        public static void AddLogProviders(params ILogServiceProvider[] providers)
        {
            GetService<ILogService>().AddInnerServices(providers);
        }

        /// <summary>
        /// 添加服务提供者
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void AddExceptionHander<T>() where T : class, IExceptionHandlerService, new()
        {
            // Handlers join the registered exception service's inner list; the exception service
            // must already be registered.
            GetService<IExceptionService>().AddInnerServices(new[] {(IExceptionHandlerService) Activator.CreateInstance<T>()});
        }

        /// <summary>
        /// 添加服务提供者
        /// </summary>
        /// <param name="handleServices"></param>
        public static void AddExceptionHanders(params IExceptionHandlerService[] handleServices)
        {
            GetService<IExceptionService>().AddInnerServices(handleServices);
        }

        #endregion
    }
}
