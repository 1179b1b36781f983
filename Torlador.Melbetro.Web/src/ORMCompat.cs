using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// The older forms of the ORM calls the System.Web layer makes: no data owner (the ORM then checks no owner's rights), the
    /// DB session of the service registry where none is given, conditions and sorts by field name.
    /// </summary>
    public static class ORMExtend
    {
        static IDBSession Session => ServicesContainer.GetService<IDBSession>();

        /// <summary>
        /// 由模型类型创建的数据库操作对象记下其模型（按字段名选择列、加条件时查找字段）
        /// </summary>
        static readonly ConditionalWeakTable<IDBOperator, IMyType> _operatorTypes = new ConditionalWeakTable<IDBOperator, IMyType>();

        static IDBOperator Remember(IDBOperator op, IMyType type)
        {
            _operatorTypes.Remove(op);
            _operatorTypes.Add(op, type);
            return op;
        }

        /// <summary>
        /// 模型的属性值（JSON）按模型的字段名或属性名读取
        /// </summary>
        static BizJsonObject Values(IMyType type, JsonObject json)
        {
            var values = new BizJsonObject(type, NameObfuscateType.None, StringFormatType.None);
            foreach (var item in json)
            {
                var field = type.GetTableField(item.Key);
                values[field == null ? item.Key : field.ColumnAlias] = item.Value;
            }
            return values;
        }

        /// <summary>
        /// 保存JSON数据：New、Update 由调用者指定时按此构造对象再保存，否则由数据库中是否已有该键决定插入或更新
        /// </summary>
        public static object SaveObject(this IMyType type, IDBSession session, JsonObject json, ObjectStateType objectState = ObjectStateType.Normal)
        {
            var values = Values(type, json);
            if (objectState == ObjectStateType.New || objectState == ObjectStateType.Update)
            {
                var obj = values.ConvertToObject(objectState);
                return type.SaveObjects(session, null, true, obj).FirstOrDefault() ?? obj;
            }
            return type.SaveObject(session, null, values);
        }

        public static T SaveObject<T>(this IMyType<T> type, IDBSession session, JsonObject json, ObjectStateType objectState = ObjectStateType.Normal) where T : IOperation, new()
            => (T)((IMyType)type).SaveObject(session, json, objectState);

        public static T SaveObject<T>(this IMyType<T> type, IDBSession session, T obj, Expression<Func<T, bool>> expression = null) where T : IOperation, new()
            => type.SaveObject(session, null, obj, expression);

        public static IOperation[] SaveObjects(this IMyType type, IDBSession session, params IOperation[] objs) => type.SaveObjects(session, null, true, objs);

        public static T[] SaveObjects<T>(this IMyType<T> type, IDBSession session, params T[] objs) where T : IOperation, new() => type.SaveObjects(session, null, true, objs);

        public static int DeleteObject(this IMyType type, IDBSession session, string key, DeleteType deleteType) => type.DeleteObject(session, null, key, deleteType);

        public static int DeleteObject(this IMyType type, string key, DeleteType deleteType) => type.DeleteObject(Session, null, key, deleteType);

        public static int DeleteObject(this IMyType type, IDBSession session, IOperation obj, DeleteType deleteType) => type.DeleteObject(session, null, obj, deleteType);

        public static int DeleteObjects<T>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> where) where T : IOperation, new() => type.DeleteObjects(session, null, where);

        public static int DeleteObjects<T>(this IMyType<T> type, Expression<Func<T, bool>> where) where T : IOperation, new() => type.DeleteObjects(Session, null, where);

        /// <summary>
        /// 按键读取对象；usingCache 为 false 时直接读数据库（不经对象缓存）
        /// </summary>
        public static IOperation GetObject(this IMyType type, IDBSession session, string key, bool usingCache = true, params string[] tableNameSuffixList)
        {
            if (usingCache || string.IsNullOrEmpty(key)) return type.GetObject(session, null, key, tableNameSuffixList);
            return session.GetObject(null, type.GetTableSchema(false), key, false, tableNameSuffixList)?.ConvertToObject(ObjectStateType.Exist);
        }

        public static T GetObject<T>(this IMyType<T> type, IDBSession session, string key, bool usingCache = true, params string[] tableNameSuffixList) where T : IOperation, new()
            => (T)((IMyType)type).GetObject(session, key, usingCache, tableNameSuffixList);

        public static T GetObject<T>(this IMyType<T> type, IDBSession session, long id, params string[] tableNameSuffixList) where T : IOperation, new()
            => type.GetObject(session, null, id, tableNameSuffixList);

        public static T[] GetObjects<T>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> expression, params string[] tableNameSuffixList) where T : IOperation, new()
            => type.GetObjects(session, null, expression, tableNameSuffixList);

        public static T[] GetObjects<T, T1>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType sortType, params string[] tableNameSuffixList) where T : IOperation, new()
            => type.GetObjects<T1>(session, null, expression, orderBy, sortType, tableNameSuffixList);

        public static T[] GetObjects<T, T1>(this IMyType<T> type, IDBSession session, Expression<Func<T, bool>> expression, Expression<Func<T, T1>> orderBy, SortType sortType, int limit, int offset, params string[] tableNameSuffixList) where T : IOperation, new()
            => type.GetObjects<T1>(session, null, expression, orderBy, sortType, limit, offset, tableNameSuffixList);

        public static IDBOperator<T> GetDBOperator<T>(this IMyType<T> type, IDBSession session, string tableNameSuffix) where T : IOperation, new()
        {
            var op = MyType.GetDBOperator<T>(session, tableNameSuffix);
            Remember(op, type);
            return op;
        }

        public static IDBOperator GetDBOperator(this IMyType type, IDBSession session, string tableNameSuffix = "") => Remember(MyType.GetDBOperator(session, type, tableNameSuffix), type);

        /// <summary>
        /// 按字段名（属性名或列名）选择列；无字段时选择全部列
        /// </summary>
        public static IDBOperator Select(this IDBOperator op, string[] fields)
        {
            if (fields == null || fields.Length == 0) return op.Select(new ITableField[0]);
            var type = _operatorTypes.TryGetValue(op, out var t) ? t : throw new InvalidOperationException("按字段名选择列需要由模型类型创建的操作对象。");
            return op.Select(fields.Select(f => type.GetTableField(f) ?? throw new ArgumentException("模型" + type.Owner.FullName + "没有字段" + f)).ToArray());
        }

        public static IDBOperator Pagging(this IDBOperator op, int pageIndex, int pageSize) => op.Paging(pageIndex, pageSize);

        public static IDBOperator<T> Pagging<T>(this IDBOperator<T> op, int pageIndex, int pageSize) where T : IOperation => op.Paging(pageIndex, pageSize);

        /// <summary>
        /// 条件列表：同组的条件按各自的逻辑（AND/OR）连接，各组之间按组的逻辑连接
        /// </summary>
        public static IDBOperator Where(this IDBOperator op, WhereCondition[] conditions)
        {
            var expression = GetExpression(conditions);
            return expression == null ? op : op.Where(expression);
        }

        static IExpression GetExpression(WhereCondition[] conditions)
        {
            if (conditions == null || conditions.Length == 0) return null;
            IExpression result = null;
            foreach (var group in conditions.GroupBy(c => c.Group ?? ""))
            {
                var list = group.Select(c => (IExpression)new ConditionExpression(new Condition(ConditionType.FieldName, c.Field),
                    new LambdaExpressionOperator { Logic = c.LogicOp, Operator = c.Op },
                    new Condition(ConditionType.Value, c.Values.Length == 1 ? (object)c.Values[0] : c.Values))).ToArray();
                var groupExp = list.Length == 1 ? list[0] : ConditionExpression.CombineExpression(list);
                result = result == null ? groupExp
                    : new ConditionExpression(result, new LambdaExpressionOperator { Logic = group.First().GroupLogicOp }, groupExp);
            }
            return result;
        }

        /// <summary>
        /// 条件JSON（[{name, op, value, group, logic, type}]）转为条件列表；未知字段或没有列的字段不作条件
        /// </summary>
        public static WhereCondition[] GetWhereConditions(this IMyType type, JsonObject[] where)
        {
            var list = new List<WhereCondition>();
            foreach (var item in where ?? new JsonObject[0])
            {
                var name = item.Get<string>("name");
                var opText = item.Get<string>("op");
                var valueObj = item.ContainsKey("value") ? item["value"] : null;
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(opText) || valueObj == null) continue;
                var field = type.GetTableField(name);
                if (field == null || field.ColumnExist == ColumnExistState.NotExists) continue;
                var op = opText.ConvertTo<OperatorType>(OperatorType.None);
                if (op == OperatorType.None) continue;
                string[] values = valueObj is System.Collections.IEnumerable e && !(valueObj is string)
                    ? e.Cast<object>().Select(v => v?.ToString()).ToArray()
                    : new[] { valueObj.ToString() };
                if (item.Get<string>("type")?.ToLower() == "array" && values.Length == 1)
                {
                    values = JsonHelper.FormatJsonString<object[]>(values[0]).Select(v => v?.ToString()).ToArray();
                }
                var logic = (item.Get<string>("logic") ?? "AND").ConvertTo<LogicType>(LogicType.AND);
                list.Add(new WhereCondition(LogicType.AND, item.Get<string>("group") ?? "", logic, field.ColumnName, op, values));
            }
            return list.ToArray();
        }

        /// <summary>
        /// 排序JSON（[{name, direction}]）转为排序列表；未知字段或没有列的字段不排序
        /// </summary>
        public static SortCondition[] GetOrderConditions(this IMyType type, JsonObject[] sort)
        {
            var list = new List<SortCondition>();
            foreach (var item in sort ?? new JsonObject[0])
            {
                var name = item.Get<string>("name");
                if (string.IsNullOrEmpty(name)) continue;
                var field = type.GetTableField(name);
                if (field == null || field.ColumnExist == ColumnExistState.NotExists) continue;
                list.Add(new SortCondition(field.ColumnName, item.Get<string>("direction") ?? "asc"));
            }
            return list.ToArray();
        }

        /// <summary>
        /// 模型类型：按类型名查找
        /// </summary>
        public static IMyType GetType(this string typeName, bool submitError) => MyType.GetType(typeName, submitError);

        /// <summary>
        /// JSON数据按模型的字段转为对象
        /// </summary>
        public static T ConvertToObject<T>(this JsonObject json, ObjectStateType objectState = ObjectStateType.Normal) where T : IOperation, new()
            => (T)Values(MyType.GetType<T>(), json ?? new JsonObject()).ConvertToObject(objectState);

        /// <summary>
        /// 数据表的行转为对象（已存在的对象）
        /// </summary>
        public static T[] ConvertToBizObjects<T>(this DataTable table) where T : IOperation, new() => table.ToBizObjects<T>();

        /// <summary>
        /// 对象转为JSON（字段名不混淆）
        /// </summary>
        public static JsonObject ConvertToJsonObject(this IOperation obj) => obj?.ToJson(NameObfuscateType.None);

        extension(MyType)
        {
            public static IDBOperator GetDBOperator(IDBSession session, Type modelType, string tableNameSuffix = "")
            {
                var type = MyType.GetType(modelType);
                return Remember(MyType.GetDBOperator(session, type, tableNameSuffix), type);
            }

            /// <summary>
            /// 服务注册表中的数据库会话上的操作对象
            /// </summary>
            public static IDBOperator<T> GetDBOperator<T>() where T : IOperation, new() => MyType.GetDBOperator<T>(Session);

            /// <summary>
            /// 创建（或按 operationType 处理已有的）模型的表
            /// </summary>
            public static int InitialTable<T>(IDBSession dbSession, TableExistOperationType operationType) where T : IOperation, new()
                => dbSession.InitialTableOrViewAsync<T>(operationType).Result;

            /// <summary>
            /// 在本进程中登记模型类型
            /// </summary>
            public static IMyType<T> CacheInLocal<T>() where T : IOperation, new() => MyType.CacheSystemTypeInLocal<T>();

            public static int DeleteObject<T>(T obj, DeleteType type) where T : IOperation, new() => MyType.DeleteObject(Session, null, obj, type);

            // the forms the older DB job scheduler (015's, built here) calls: no data owner
            public static T GetObject<T>(IDBSession dbSession, string key) where T : IOperation, new() => MyType.GetObject<T>(dbSession, null, key);

            public static T GetObject<T>(IDBSession dbSession, Expression<Func<T, bool>> expression) where T : IOperation, new() => MyType.GetObject(dbSession, null, expression);

            public static T SaveObject<T>(IDBSession dbSession, T obj) where T : IOperation, new() => MyType.SaveObject(dbSession, null, obj);

            public static int DeleteObjects<T>(params T[] objs) where T : IOperation, new() => MyType.DeleteObjects(Session, null, objs);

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

        extension(IMonitorInfo info)
        {
            /// <summary>
            /// 模型类型缓存的监控行：每个已登记的模型类型一行，TypeName 为全名（缓存的数据表中 TypeName 是短名，按短名查找可取到别的程序集中的同名类型）
            /// </summary>
            public DataRowCollection Rows
            {
                get
                {
                    var table = new DataTable("MyTypes");
                    table.Columns.Add("TypeName");
                    foreach (var type in MyType.GetAll()) table.Rows.Add(type.Owner.FullName);
                    return table.Rows;
                }
            }
        }

        /// <summary>
        /// 模型的公共属性（PropertyFlag.Public）
        /// </summary>
        public static PropertyInfo[] GetProperties(this IMyType type, PropertyFlag flag) => type.Owner.GetProperties(BindingFlags.Instance | BindingFlags.Public);

        extension(ITableField tableField)
        {
            /// <summary>字段的标题</summary>
            public string OldColumnName => tableField.Caption;
        }
    }
}

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 条件与排序JSON转为条件列表（JsonHelper 上的调用形式）
    /// </summary>
    public static class JsonHelperExtend
    {
        extension(JsonHelper)
        {
            public static WhereCondition[] GetWhereConditions(IMyType type, JsonObject[] where) => type.GetWhereConditions(where);

            public static WhereCondition[] GetWhereConditions(Type type, JsonObject[] where) => MyType.GetType(type).GetWhereConditions(where);

            public static SortCondition[] GetOrderConditions(IMyType type, JsonObject[] sort) => type.GetOrderConditions(sort);

            public static SortCondition[] GetOrderConditions(Type type, JsonObject[] sort) => MyType.GetType(type).GetOrderConditions(sort);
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

        /// <summary>
        /// 毫秒时间戳（核心的 DateTime.ToLongTimeStamp）
        /// </summary>
        public static long ToLongTimeStamp(DateTime time) => time.ToLongTimeStamp();
    }
}

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// The older forms of the DB session calls the System.Web layer's UI log service makes.
    /// </summary>
    public static class DBSessionExtend
    {
        public static void BeginTransaction(this IDBSession session) => session.BeginTransaction("");

        /// <summary>
        /// 对象的属性值集合（名称由集合按模型字段给出）
        /// </summary>
        public static IPropertyValueCollection ToPVCollection(this IOperation obj, FieldNameMemberType nameType) => obj.ToPVCollection();

        /// <summary>
        /// 插入：条件所指的记录不存在时
        /// </summary>
        public static int Insert(this IDBSession session, ORM.DBSchema.TableSchema schema, IPropertyValueCollection collection, WhereCondition where)
            => session.Insert(null, schema, collection, new ConditionExpression(where.Field, where.Op, where.Values.Length == 1 ? (object)where.Values[0] : where.Values));
    }
}
