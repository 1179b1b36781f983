/*
 * Declares the session contract through which entity data and schema reach a database: it exposes
 * the underlying IDatabaseService and a table-name prefix, manages transactions, creates
 * databases, tables and views, and reads and writes rows as IPropertyValueCollection values
 * described by a TableSchema. Row operations take an IDataOwner and a TableSchema, and most have
 * variants with a table-name suffix. It also schedules timed command lists, holds named attributes
 * and hands out SqlBuilder instances.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using System;
namespace Torlador.Melbetro.Core
{
    public interface IDBSession : IService
    {
        string TableNamePreFix { get; }
        IDatabaseService DbService { get; }
        /// <summary>
        /// BeginTransaction takes a flag message; CommitTransaction returns an int while
        /// CancelTransaction returns nothing.
        /// </summary>
        void BeginTransaction(string flagMessage);
        void CancelTransaction();
        int CommitTransaction();
        int CreateDB(string dbName);
        bool ExistsDBObject(string objectName, DbObjectType objectType);

        /// <summary>
        /// The suffix defaults to an empty string here, and GetDbTableSchemas accepts any number of
        /// table names.
        /// </summary>
        void SynchroDbSchema(TableSchema ts, string tableNameSuffix = "");
        Torlador.Melbetro.ORM.DBSchema.TableSchema[] GetDbTableSchemas(params string[] tableNames);
        /// <summary>
        /// CreateTable defaults its TableExistOperationType to Alter, whereas both CreateView
        /// overloads below default to Drop.
        /// </summary>
        int CreateTable(TableSchema ts, TableExistOperationType drop = TableExistOperationType.Alter);
        int CreateTable(TableSchema ts, string tableNameSuffix, TableExistOperationType drop = TableExistOperationType.Alter);

        int CreateView(TableSchema baseTable, ITable[] sbuTables, TableExistOperationType drop = TableExistOperationType.Drop);
        int CreateView(TableSchema view, TableExistOperationType drop = TableExistOperationType.Drop);
        /// <summary>
        /// The key overload makes cache a required argument, the id overload defaults it to false,
        /// and the IExpression overload has no cache flag; each ends with a params array of
        /// table-name suffixes.
        /// </summary>
        IPropertyValueCollection GetObject(IDataOwner owner, TableSchema schema, string key, bool cache, params string[] tableNameSuffix);
        IPropertyValueCollection GetObject(IDataOwner owner, TableSchema schema, long id, bool cache = false, params string[] tableNameSuffix);
        IPropertyValueCollection GetObject(IDataOwner owner, TableSchema schema, IExpression wheres, params string[] tableNameSuffix);
        long GetObjectCount(IDataOwner owner, TableSchema schema, IExpression wheres, params string[] tableNameSuffix);
        IPropertyValueCollection[] GetObjects(IDataOwner owner, TableSchema schema, IExpression wheres, params string[] tableNameSuffix);
        /// <summary>
        /// Sort conditions and caching can be combined here, with cache defaulting to false.
        /// </summary>
        IPropertyValueCollection[] GetObjects(IDataOwner owner, TableSchema schema, IExpression wheres, SortCondition[] sort, bool cache = false, params string[] tableNameSuffix);

        /// <summary>
        /// The paged overload adds limit and an offset defaulting to 0; cache and suffixes still
        /// come after them.
        /// </summary>
        IPropertyValueCollection[] GetObjects(IDataOwner owner, TableSchema schema, IExpression wheres, SortCondition[] sort, int limit, int offset = 0, bool cache = false, params string[] tableNameSuffix);

        /// <summary>
        /// Deletes by IExpression accept a limit defaulting to 0, while deletes by keyValue take
        /// none. Suffixed variants put tableNameSuffix before the where or key, unlike reads, where
        /// suffixes come last as params.
        /// </summary>
        int Delete(IDataOwner owner, TableSchema schema, IExpression wheres, int limit = 0);
        int Delete(IDataOwner owner, TableSchema schema, string tableNameSuffix, IExpression wheres, int limit = 0);
        int Delete(IDataOwner owner, TableSchema schema, string keyValue);
        int Delete(IDataOwner owner, TableSchema schema, string tableNameSuffix, string keyValue);
        /// <summary>
        /// Insert comes with either an IExpression or a key; on the SqlBuilder overload that
        /// expression is named whereNotExits.
        /// </summary>
        int Insert(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, IExpression wheres);
        int Insert(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression wheres);
        int Insert(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, string key);
        int Insert(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, string key);
        /// <summary>
        /// The SqlBuilder overloads of Insert and Update take a caller-supplied builder, such as
        /// one from CreateSqlBuilder, plus an explicit suffix.
        /// </summary>
        int Insert(SqlBuilder sqlBuilder, IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression whereNotExits);
        int Update(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, IExpression wheres);
        int Update(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression wheres);
        int Update(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, string key);
        int Update(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, string key);
        int Update(SqlBuilder sqlBuilder, IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression wheres);
        /// <summary>
        /// Timers are addressed by string key: DropTimer and SetTimerEnable act on one, and
        /// ExecuteAt registers a list of command texts against an ITimerSchedule with drop, enable
        /// and selfDestruct flags.
        /// </summary>
        int DropTimer(string key);
        int SetTimerEnable(string key, bool enable);
        int ExecuteAt(string key, ITimerSchedule schedule, bool drop,
            bool enable, bool selfDestruct, params string[] commandTextList);
        /// <summary>
        /// Attributes are reachable both through this string indexer and through SetAttribute and
        /// GetAttribute, all typed as object.
        /// </summary>
        object this[string name] { get; set; }
        void SetAttribute(string name, object value);
        object GetAttribute(string name);

        /// <summary>
        /// 创建一个SqlBuilder实例，用于构建SQL语句
        /// </summary>
        /// <returns></returns>
        SqlBuilder CreateSqlBuilder(SqlBuilderType type = SqlBuilderType.UsingParameter, Action<DbExceptionMessage> exceptionAction = null);
    }
}
