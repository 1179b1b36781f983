using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 主键列：列名 NAME（模型的默认排序字段）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IDAttribute : Attribute
    {
        public const string NAME = "id";
    }
}

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// The older forms of the ORM calls the System.Web layer makes: no data owner (the ORM then checks no owner's rights), the
    /// DB session of the service registry where none is given.
    /// </summary>
    public static class ORMExtend
    {
        static IDBSession Session => ServicesContainer.GetService<IDBSession>();

        /// <summary>
        /// 模型的属性值（JSON）按模型的名称读取
        /// </summary>
        static IPropertyValueCollection Values(IMyType type, JsonObject json)
        {
            var values = new BizJsonObject(type, NameObfuscateType.None, StringFormatType.None);
            foreach (var item in json) values[item.Key] = item.Value;
            return values;
        }

        public static object SaveObject(this IMyType type, IDBSession session, JsonObject json) => type.SaveObject(session, null, Values(type, json));

        public static IOperation SaveObject(this IMyType type, IDBSession session, IOperation obj) => type.SaveObject(session, null, obj);

        public static T SaveObject<T>(this IMyType<T> type, IDBSession session, T obj) where T : IOperation, new() => type.SaveObject(session, null, obj, (Expression<Func<T, bool>>)null);

        public static T SaveObject<T>(this IMyType<T> type, IDBSession session, JsonObject json) where T : IOperation, new() => type.SaveObject(session, null, Values(type, json));

        public static int DeleteObject(this IMyType type, IDBSession session, string key, DeleteType deleteType) => type.DeleteObject(session, null, key, deleteType);

        public static int DeleteObject(this IMyType type, IDBSession session, IOperation obj, DeleteType deleteType) => type.DeleteObject(session, null, obj, deleteType);

        public static int DeleteObjects<T>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> where) where T : IOperation, new() => type.DeleteObjects(session, null, where);

        public static IOperation GetObject(this IMyType type, IDBSession session, string key) => type.GetObject(session, null, key);

        public static T GetObject<T>(this IMyType<T> type, IDBSession session, string key) where T : IOperation, new() => type.GetObject(session, null, key);

        public static T[] GetObjects<T>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> expression) where T : IOperation, new() => type.GetObjects(session, null, expression);

        public static T[] GetObjects<T, T1>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType sortType) where T : IOperation, new()
            => type.GetObjects<T1>(session, null, expression, orderBy, sortType);

        extension(MyType)
        {
            public static IDBOperator GetDBOperator(IDBSession session, Type modelType, string tableNameSuffix = "") => MyType.GetDBOperator(session, MyType.GetType(modelType), tableNameSuffix);

            /// <summary>
            /// 创建程序集中模型的表与视图：程序集从 dllPath（文件或所在目录）加载，会话为服务注册表中的 IDBSession。
            /// </summary>
            public static int InitialDb(string assemblyName, string dllPath, TableExistOperationType operationType = TableExistOperationType.Alter, string tableNameSuffix = "")
            {
                string file = Directory.Exists(dllPath) ? Path.Combine(dllPath, assemblyName + ".dll") : dllPath;
                int count = 0;
                foreach (var type in Assembly.LoadFrom(file).GetTypes().Where(t => !t.IsAbstract && !t.IsGenericType && typeof(IBizObject).IsAssignableFrom(t)))
                {
                    var schema = MyType.GetType(type, false)?.GetTableSchema(false);
                    if (schema != null)
                    {
                        count += MyType.InitialTableOrViewAsync(Session, schema, operationType, tableNameSuffix).Result;
                    }
                }
                return count;
            }
        }

        extension(MyTypeCacheService)
        {
            /// <summary>
            /// 默认的模型类型缓存服务
            /// </summary>
            public static IMyTypeCacheService Default => new MyTypeCacheService();
        }

        public static IOperation[] SaveObjects(this IMyType type, IDBSession session, params IOperation[] objs) => type.SaveObjects(session, null, true, objs);

        /// <summary>
        /// 模型的公共属性（PropertyFlag.Public）
        /// </summary>
        public static PropertyInfo[] GetProperties(this IMyType type, PropertyFlag flag) => type.Owner.GetProperties(BindingFlags.Instance | BindingFlags.Public);

        extension(ITableField tableField)
        {
            /// <summary>字段的标题</summary>
            public string OldColumnName => tableField.Caption;
        }

        extension(BizObjectBase)
        {
            public static string GetInternalIP(bool containsIPv6 = false) => SysMonitor.GetInternalIp(containsIPv6)[0];
        }
    }
}

namespace Torlador.Melbetro
{
    public static class ExtendMethods
    {
        /// <summary>
        /// 数据表的一页（页码从0起）转为JSON列表；名称保持为列名（type 与 fromBiz 不改变命名）。
        /// </summary>
        public static List<JsonObject> ToJsonList(this DataTable table, Type type = null, bool fromBiz = false, int pageIndex = 0, int pageSize = 0)
            => table.ToJsonList(StringFormatType.None, pageIndex * pageSize, pageSize);
    }
}
