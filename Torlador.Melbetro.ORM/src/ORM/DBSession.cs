/*
 * Turns table-schema descriptions and property-value collections into SQL through SqlBuilder and
 * IDatabaseService. Insert, Update and Delete check the data owner's permission, skip columns the
 * schema marks as view-only or absent, convert values with GetValueForDb, and require an open
 * transaction. Transactions are a stack of GUID flags kept in thread-scoped data under a key built
 * from the session Token. GetSqlBuilder peeks that stack, so calls inside a transaction reuse the
 * builder BeginTransaction created, and CommitTransaction or CancelTransaction pop it. Reads
 * select only non-redundant, non-secret, existing columns and may walk several suffixed tables;
 * SynchroDbSchema sets the ColumnExist flags that the read and write paths consult.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.Extensions;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 数据库访问会话
    /// </summary>
    public abstract class DBSession : BaseService, IDBSession
    {
        /// <summary>
        /// Backing store for the indexer, SetAttribute and GetAttribute. Keys are kept upper-cased.
        /// Because LifeScope reports Sington, this table is shared by every caller of the session
        /// instance.
        /// </summary>
        private Hashtable _variables = new Hashtable();

        /// <summary>
        /// 数据库操作接口
        /// </summary>
        private IDatabaseService _dbService;

        /// <summary>
        /// 服务提供方式
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;


        /// <summary>
        /// 表名前缀
        /// </summary>
        public string TableNamePreFix { get; private set; }

        /// <summary>
        /// 获取数据库左右引用
        /// </summary>
        public string Brackets
        {
            // Reads the quoting characters straight from the field rather than through
            // GetDbService, so an override of GetDbService does not change this value.
            get
            {
                return _dbService.Brackets;
            }
        }

        /// <summary>
        /// 获取当前实例的SQL限制等级
        /// </summary>
        public SqlRestrictLevel SqlLevel { get; private set; }

        /// <summary>
        /// 获取当前实例的数据库管理器
        /// </summary>
        public IDatabaseService DbService => GetDbService();

        /// <summary>
        /// 构造数据库访问会话
        /// </summary>
        /// <param name="dbService">数据库操作接口</param>
        /// <param name="tableNamePrefix">表名称前缀</param>
        /// <param name="sqlLevel">SQL限制等级</param>
        /// <param name="logService">日志服务</param>
        /// <param name="isDebug">是否调试模式</param>
        public DBSession(IDatabaseService dbService,
                        string tableNamePrefix = null,
                        SqlRestrictLevel sqlLevel = SqlRestrictLevel.All,
                        ILogService logService = null,
                        bool isDebug = false) : base(logService, isDebug)
        {
            // A session cannot work without a database service: every SQL path, including
            // DbService and Brackets, reads this field.
            if (dbService == null)
            {
                throw new ArgumentNullException("dbService");
            }

            this._dbService = dbService;
            // A null prefix is stored as the empty string. TableNamePreFix is therefore never null
            // for callers or for the SqlBuilder instances that receive it.
            this.TableNamePreFix = tableNamePrefix ?? "";
            // SqlLevel is tested as bit flags; Insert applies its NOT EXISTS guard only when the
            // InsertInNotExists bit is set.
            this.SqlLevel = sqlLevel;
        }

        /// <summary>
        /// 插入操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="whereNotExits">限定条件</param> 
        /// <returns></returns>
        public int Insert(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, IExpression whereNotExits)
        {
            // Passes an empty suffix, so this overload targets the unsuffixed table. For a schema
            // with a DivisionTableRoute, the main overload rejects that empty suffix.
            return Insert(owner, schema, "", collection, whereNotExits);
        }

        /// <summary>
        /// 插入操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="whereNotExits">限定条件</param> 
        /// <returns></returns>
        public int Insert(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression whereNotExits)
        {
            // Picks the transaction builder when a transaction is open. The other two builder
            // types are reached only when IsTransaction is false, and the main overload then
            // throws, so Insert always needs BeginTransaction first.
            SqlBuilder sqlBuilder = GetSqlBuilder(IsTransaction ? SqlBuilderType.ForTransaction : IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter);

            return Insert(sqlBuilder, owner, schema, tableNameSuffix, collection, whereNotExits);
        }

        /// <summary>
        /// 插入操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="sqlBuilder">SQL构建器</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="whereNotExits">限定条件</param> 
        /// <returns></returns>
        public int Insert(SqlBuilder sqlBuilder, IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression whereNotExits)
        {
            // A null owner skips the permission check entirely. Otherwise the owner must hold the
            // Create flag for the schema's model type, and a refusal is raised as
            // ArgumentNullException carrying the owner's text.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Create))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Create Perssmison");
            }

            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // At least one key is required, although the loop below walks schema.Columns rather
            // than these keys. A key that matches no column is never read and causes no error.
            if (collection.Keys.Count == 0)
            {
                throw new System.Exception("没有要插入的字段。");
            }

            // The condition must be supplied even when SqlLevel later leaves it unapplied.
            if (whereNotExits == null)
            {
                throw new ArgumentNullException("whereExpression");
            }

            if (schema.Table.IsView)
            {
                throw new System.Exception("视图对象不允许修改.");
            }

            // A schema without columns is reported through an ExceptionHook with CommitAndError,
            // and 0 is returned instead of throwing.
            if (schema.Columns.Length == 0)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S2006, schema.Owner.Owner.FullName).Submit(OperationType.CommitAndError);
                return 0;
            }

            // Types carrying a DivisionTableRoute must name their physical table through the
            // suffix, so a null or empty suffix is rejected here.
            if (schema.DivisionTableRoute != null && string.IsNullOrEmpty(tableNameSuffix))
            {
                throw new ArgumentNullException("tableNameSuffix", "设置了分表路由特性（DivisionTableRouteAttribute）的类型，必须设置表名称后缀");
            }

            // Both checks are needed. This one covers the thread's transaction stack; the next
            // covers a caller-supplied builder that may not be in a transaction.
            if (!IsTransaction)
            {
                throw new System.Exception("Call BeginTransaction must before call Insert.(this.IsTransaction :false,this.Token:" + Token + ")");
            }

            if (!sqlBuilder.IsTransaction)
            {
                throw new System.Exception("Call BeginTransaction must before call Insert.(sqlBuilder.IsTransaction :false)");
            }

            // Table receives the logical name and suffix. The builder was constructed with
            // TableNamePreFix, so the prefix is not added here.
            SqlQuerier querier = sqlBuilder.Table(schema.Table.Name, tableNameSuffix);

            object value = null;

            // Only schema columns are written, in schema order. A column is left out of the
            // INSERT, so the database supplies its value, when it is a view field, redundant,
            // marked NotExists, set to use the database default, or holds a null value.
            foreach (ITableField field in schema.Columns)
            {
                if (field is IViewField || field.IsRedundance)
                {
                    continue;
                }

                // ColumnExist is set by SynchroDb. Until SynchroDbSchema has run for the table,
                // the state is whatever the schema was built with, and only NotExists causes a
                // skip.
                if (field.ColumnExist == ColumnExistState.NotExists)
                {
                    continue;
                }

                // With an enabled UseDbDefaultValueAttribute the supplied value is ignored even
                // when present; a disabled attribute behaves like no attribute.
                UseDbDefaultValueAttribute attribute = field.GetAttribute<UseDbDefaultValueAttribute>();
                if (attribute != null && attribute.Enable)
                {
                    continue;
                }

                value = collection.GetValue(field);
                // Null here means "not set", so this method cannot insert an explicit NULL.
                // Update, by contrast, writes null values.
                if (value == null)
                {
                    continue;
                }

                // The model type's full name is passed as the label used in the truncation hook
                // message.
                value = GetValueForDb(owner, schema, field, value, schema.Owner.Owner.FullName);

                // Column names go through GetFormatName so the database service applies its own
                // quoting.
                querier.Insert(DbService.GetFormatName(field.ColumnName), value);
                continue;

            }

            // Bitwise test. When SqlLevel lacks the InsertInNotExists bit, whereNotExits is
            // validated but not applied, and the insert runs unconditionally.
            if ((SqlLevel & SqlRestrictLevel.InsertInNotExists) == SqlRestrictLevel.InsertInNotExists)
            {
                querier.WhereNotExists(whereNotExits);
            }

            // Runs on the builder opened by BeginTransaction; CommitTransaction or
            // CancelTransaction on the session later ends that transaction.
            return querier.Execute(0, true);
        }

        /// <summary>
        /// Converts one value into the form written to its column, first by data type and then by
        /// encryption. Insert and Update share it. Both callers only pass non-null values, which
        /// the ToString calls below rely on.
        /// </summary>
        private object GetValueForDb(IDataOwner owner, TableSchema schema, ITableField field, object value, string type)
        {
            var val = value;
            #region 处理属性类型转换
            // Only String, DateTime and Int fields are converted. Values for Numeric or any other
            // data type reach the encryption step unchanged.
            switch (field.DataType)
            {
                case BaseDataType.String:
                    {
                        // Any value in a String field is measured by its ToString form. With
                        // Length 5, "abcdefgh" becomes "abcde", and the hook message carries the
                        // cut value, not the original.
                        if (val.ToString().Length > field.Length)
                        {
                            val = val.ToString().Substring(0, field.Length);
                            new ExceptionHook<MetaCodes>(MetaCodes.S3101, type, field.ColumnName, field.Length.ToString(), val.ToString()).Submit(OperationType.CommitAndError);
                        }
                        break;
                    }
                case BaseDataType.DateTime:
                    {
                        // A DateTime is formatted by the database service only when the field
                        // carries DateTimeTypeAttribute. Without it, the DateTime object is passed
                        // on unchanged.
                        if (field.GetAttribute<DateTimeTypeAttribute>() != null && val is DateTime)
                        {
                            val = this.DbService.FormatDate((DateTime)val);
                        }
                        break;
                    }
                case BaseDataType.Int:
                    {
                        if (val is DateTime)
                        {
                            // The column length picks the timestamp form: under 13 uses
                            // ToShortTimeStamp, otherwise ToLongTimeStamp. For example, Length 10
                            // takes the short form and Length 13 the long one.
                            if (field.Length < 13)
                            {
                                val = ((DateTime)val).ToShortTimeStamp();
                            }
                            else
                            {
                                val = ((DateTime)val).ToLongTimeStamp();
                            }

                            // A negative timestamp is stored as 0, so every date that converts
                            // below zero collapses to the same value.
                            if (val.ConvertTo<Int64>() < 0)
                            {
                                val = 0;
                            }
                        }

                        else if (val is bool)
                        {
                            // Booleans become 1 or 0 so they fit an integer column.
                            val = (bool)val ? 1 : 0;
                        }
                        else if (val.GetType().IsEnum)
                        {
                            val = (int)val;
                        }
                        else if (val is Int32 || val is Int64)
                        {

                        }
                        else if (val is string)
                        {
                            // Numeric strings go to long when the column is longer than 10 and to
                            // int otherwise, each conversion passing 0 to ConvertTo. Length 10
                            // converts "42" with ConvertTo<int>; Length 11 uses ConvertTo<long>.
                            if (field.Length > 10)
                            {
                                val = val.ConvertTo<long>(0);
                            }
                            else
                            {
                                val = val.ConvertTo<int>(0);
                            }

                        }

                        // Any other value in an Int field, such as a double, leaves the switch
                        // unchanged.
                        break;
                    }
            }

            // Encryption runs after conversion, so it sees the truncated or converted value. The
            // service named by EncryptedFieldAttribute.EncryptService is used only if it
            // implements IFieldSecurityService; otherwise the value is stored as is.
            if (field.IsEncrypted)
            {
                var attribute = field.GetOwnerCustomerAttribute<EncryptedFieldAttribute>();
                IService securityService = this.GetService(attribute.EncryptService);
                if (securityService is IFieldSecurityService)
                {
                    // The string form of the value is encrypted together with the attribute's
                    // Area. The asynchronous call is waited on through Result, so this thread
                    // blocks until it completes, and a failure surfaces as an exception, which
                    // Update logs and rethrows.
                    val = ((IFieldSecurityService)securityService).EncryptAsync(owner, schema.Table, field, val.ToString(), attribute.Area).Result;
                }
            }

            #endregion

            return val;
        }

        /// <summary>
        /// 插入操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="key">主键值</param>
        /// <returns></returns>
        public int Insert(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, string key)
        {
            // Empty-suffix form of the key-based insert.
            return Insert(owner, schema, "", collection, key);
        }


        /// <summary>
        /// 插入操作。
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="key">数据主键值</param>
        /// <returns></returns>
        public int Insert(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, string key)
        {
            // The key becomes an equality condition on schema.KeyField's column. That condition is
            // handed to the expression overload as its NOT EXISTS guard, applied when SqlLevel
            // includes InsertInNotExists.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // KeyField must be defined; its ColumnName, not Table.KeyColumn, is what the condition
            // compares.
            if (schema.KeyField == null)
            {
                throw new ArgumentNullException("KeyField", "表【" + schema.Table.Name + "】的TableSchema.KeyField属性为null");
            }

            return Insert(owner, schema, tableNameSuffix, collection, new ConditionExpression(schema.KeyField.ColumnName, OperatorType.Equals, key));
        }

        /// <summary>
        /// 更新操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="key">主键值</param>
        /// <returns></returns>
        public int Update(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, string key)
        {
            return Update(owner, schema, "", collection, key);
        }

        /// <summary>
        /// 修改操作。
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="key">数据主键值</param>
        /// <returns></returns>
        public int Update(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, string key)
        {
            // Builds an equality condition on KeyField's column from the key string and delegates
            // to the expression overload, so only rows with that key are updated.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (schema.KeyField == null)
            {
                throw new ArgumentNullException("KeyField", "表【" + schema.Table.Name + "】的TableSchema.KeyField属性为null");
            }

            return Update(owner, schema, tableNameSuffix, collection, new ConditionExpression(schema.KeyField.ColumnName, OperatorType.Equals, key));
        }

        /// <summary>
        /// 修改操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <returns></returns>
        public int Update(IDataOwner owner, TableSchema schema, IPropertyValueCollection collection, IExpression whereExpression)
        {
            return Update(owner, schema, "", collection, whereExpression);
        }

        /// <summary>
        /// 修改操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <returns></returns>
        public int Update(IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression whereExpression)
        {
            // Same builder choice as Insert. Outside a transaction this yields a parameter or
            // debug builder, which the main overload accepts only if that builder reports
            // IsTransaction.
            SqlBuilder sqlBuilder = GetSqlBuilder(IsTransaction ? SqlBuilderType.ForTransaction : IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter);

            return Update(sqlBuilder, owner, schema, tableNameSuffix, collection, whereExpression);
        }

        /// <summary>
        /// 修改操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="sqlBuilder">SQL生成器</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="collection">数据属性集合</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <returns></returns>
        public int Update(SqlBuilder sqlBuilder, IDataOwner owner, TableSchema schema, string tableNameSuffix, IPropertyValueCollection collection, IExpression whereExpression)
        {
            // Same owner rule as Insert, checked against the Update flag; a null owner is not
            // checked.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Update))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Update Perssmison");
            }

            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (whereExpression == null)
            {
                throw new System.Exception("whereExpression 不允许为空.");
            }

            if (schema.Table.IsView)
            {
                throw new System.Exception("视图对象不允许修改.");
            }

            // Unlike Insert, an empty key set is not an exception. It is reported through a hook
            // and returns 0 before the transaction check, so an empty update succeeds with no
            // transaction open.
            if (collection.Keys.Count == 0)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S1200, schema.Owner.Owner.FullName).Submit(OperationType.CommitAndError);
                return 0;
            }

            // Only the builder is checked here, not the session's IsTransaction, so a
            // caller-supplied transaction builder is accepted even when the thread stack is empty.
            if (!sqlBuilder.IsTransaction)
            {
                throw new System.Exception("Call BeginTransaction must before call UpdateList.");
            }

            object value = null;

            SqlQuerier querier = sqlBuilder.Table(schema.Table.Name, tableNameSuffix);
            // Unlike Insert, this walks the collection's keys, so only properties present in the
            // collection are written. Each key is resolved to a column by name through
            // schema.GetColumn.
            foreach(object item in collection.Keys)
            {
                ITableField field = schema.GetColumn(item.ToString());
                // A key with no matching column is reported and skipped rather than failing the
                // whole update.
                if(field == null)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.UpdateObjectFieldNotExists, schema.Owner.Owner.FullName, item.ToString()).Submit(OperationType.CommitAndError);
                    continue;
                }

                // View fields and columns marked NotExists by SynchroDb are left out of the SET
                // list.
                if (field is IViewField || field.ColumnExist == ColumnExistState.NotExists)
                {
                    continue;
                }

                value = collection.GetValue(field);
                if (value != null)
                {
                    // When conversion or encryption fails, the error is logged and raised, as Insert
                    // raises it, so the unconverted value is never written.
                    try
                    {
                        value = GetValueForDb(owner, schema, field, value, schema.Owner.Owner.FullName);
                    }
                    catch (System.Exception ex)
                    {
                        this.LogError(MetaCodes.UpdateObjectColumnError, schema.Owner.Owner.FullName, field.ColumnName, ex.ToString());
                        throw;
                    }
                }

                // Null is written as SQL NULL. Other values are turned into strings; the querier
                // quotes them, so O'Neil is stored as O'Neil.
                querier.Update(DbService.GetFormatName(field.ColumnName), value == null ? null : value.ToString());
                continue;

            }

            // The WHERE clause is attached once, after all SET pairs have been added.
            querier.Where(whereExpression);

            return querier.Execute(0, true);
        }



        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <param name="limit">删除限制</param>
        /// <returns></returns>
        public int Delete(IDataOwner owner, TableSchema schema, IExpression whereExpression, int limit = 0)
        {
            // Empty-suffix form; limit is forwarded unchanged.
            return Delete(owner, schema, "", whereExpression, limit);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <param name="limit">删除极限数量</param>
        /// <returns></returns>
        public int Delete(IDataOwner owner, TableSchema schema, string tableNameSuffix, IExpression whereExpression, int limit = 0)
        {
            // Same owner rule, checked against the Delete flag; a null owner is not checked.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Delete))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Delete Perssmison");
            }

            // A null condition is refused, so this overload never builds a DELETE without a WHERE
            // clause.
            if (whereExpression == null)
            {
                throw new System.Exception("whereExpression 不允许为空.");
            }

            // Delete also needs the thread's transaction. Outside one, the builder chosen is a
            // non-transaction type and must pass the IsTransaction check below.
            SqlBuilder sqlBuilder = GetSqlBuilder(IsTransaction ? SqlBuilderType.ForTransaction : IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter);

            if (!sqlBuilder.IsTransaction)
            {
                throw new System.Exception("Call BeginTransaction must before call Delete.");
            }

            // The schema must declare an IdColumn, even though rows are chosen by whereExpression
            // rather than by that column.
            if (schema.Table.IdColumn == null)
            {
                throw new System.Exception(string.Format("类型{0}键值属性不存在，无法使用键值删除。", schema.Owner.Owner.FullName));
            }

            // limit goes to LimitForDelete as given; the default 0 is forwarded like any other
            // value, and its effect is decided by the builder.
            return sqlBuilder.Table(schema.Table.Name, tableNameSuffix)
                             .Delete()
                             .Where(whereExpression)
                             .LimitForDelete(limit)
                             .Execute(0, true);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="keyValue">键值</param>
        public int Delete(IDataOwner owner, TableSchema schema, string keyValue)
        {
            return Delete(owner, schema, "", keyValue);
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="keyValue">键值</param>
        public int Delete(IDataOwner owner, TableSchema schema, string tableNameSuffix, string keyValue)
        {
            // Same owner rule as the expression overload. The key is matched against
            // Table.KeyColumn, whereas the key-based Insert and Update use KeyField.ColumnName.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Delete))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Delete Perssmison");
            }

            SqlBuilder sqlBuilder = GetSqlBuilder(IsTransaction ? SqlBuilderType.ForTransaction : IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter);

            if (!sqlBuilder.IsTransaction)
            {
                throw new System.Exception("Call BeginTransaction must before call Delete.");
            }
            // Null is rejected, but an empty string is accepted and becomes an equality test
            // against the empty value.
            if (keyValue == null)
            {
                throw new ArgumentNullException("keyValue", "argument keyValue is null.");
            }

            
            return sqlBuilder.Table(schema.Table.Name, tableNameSuffix)
                             .Delete()
                             .Where(new ConditionExpression(schema.Table.KeyColumn, OperatorType.Equal, keyValue.ToString()))
                             .Execute(0, true);

        }

        /// <summary>
        /// 是否开启事务.
        /// </summary>
        public bool IsTransaction
        {
            get
            {
                // The transaction state is a stack of flags read through GetData with
                // ServiceLifeScope.Thread, under "is_trans_" plus the session Token. The session
                // counts as in a transaction while any flag remains, including nested levels.
                var key = "is_trans_" + this.Token;
                var stack = GetData<Stack<string>>(key, ServiceLifeScope.Thread);
                return stack != null && stack.Count > 0;
            }
        }


        /// <summary>
        /// 开启事务
        /// </summary>
        public void BeginTransaction(string flagMessage)
        {
            // Transactions nest. Each call pushes a fresh GUID flag, and that flag is part of the
            // builder key, so each level gets its own transaction builder. After begins A then B,
            // calls use B's builder until B is committed or cancelled, then A's again.
            var key = "is_trans_" + this.Token;
            //表示事务锁的是当前的这个dbsession
            var stack = GetData<Stack<string>>(key, ServiceLifeScope.Thread);
            // The stack is created on the first BeginTransaction for this token in this scope and
            // then reused for later begins.
            if (stack == null)
            {
                stack = new Stack<string>();
                SetData(key, stack, ServiceLifeScope.Thread);
            }
            //用flag唯一标识当前这次事务
            var flag = Guid.NewGuid().ToString();
            stack.Push(flag);
            var builder = GetSqlBuilder(flag, SqlBuilderType.ForTransaction);
            // createNew defaults to true here, so a missing builder is unexpected. It is logged
            // through LogHook, and BeginTransaction returns without throwing.
            if (builder == null)
            {
                new LogHook<MetaCodes>(MetaCodes.GetSqlBuilderReturnNull).Error();
                return;
            }
            builder.BeginTransaction();
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void CancelTransaction()
        {
            var key = "is_trans_" + this.Token;
            var stack = GetData<Stack<string>>(key, ServiceLifeScope.Thread);
            // Calling this without a matching BeginTransaction throws; the stack is checked before
            // anything is popped.
            if (stack == null || stack.Count == 0)
            {
                throw new System.Exception("取消事务前，必须先执行BeginTransaction");
            }
            // Cancel ends the innermost level only. The flag is popped before the builder lookup,
            // so that level leaves the stack even when no builder is found.
            string flag = stack.Pop();
            // createNew is false so a flag without a stored builder yields null rather than a new
            // builder that was never started.
            var builder = GetSqlBuilder(flag, SqlBuilderType.ForTransaction, createNew: false);

            if (builder == null)
            {
                new LogHook<MetaCodes>(MetaCodes.GetSqlBuilderReturnNull).Error();
                return;
            }
            builder.CancelTransaction();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public int CommitTransaction()
        {
            var key = "is_trans_" + this.Token;
            var stack = GetData<Stack<string>>(key, ServiceLifeScope.Thread);
            if (stack == null || stack.Count == 0)
            {
                // Committing without a matching begin throws before the stack is touched.
                throw new System.Exception("提交事务前，必须先执行BeginTransaction");
            }
            // Commits only the innermost level; outer flags stay on the stack, so IsTransaction
            // remains true until every level is ended.
            string flag = stack.Pop();

            // The committed builder stays stored under its flag key; because each BeginTransaction
            // uses a new GUID, that key is not looked up by later transactions.
            var builder = GetSqlBuilder(flag, SqlBuilderType.ForTransaction, createNew: false);
            if (builder == null)
            {
                new LogHook<MetaCodes>(MetaCodes.GetSqlBuilderReturnNull).Error();
                return 0;
            }
            // Returns the builder's CommitTransaction result. The path above returns 0 when no
            // builder was stored under the flag.
            return builder.CommitTransaction();
        }

        /// <summary>
        /// 获取数据对象
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="id">数据对象ID</param>
        /// <param name="cache">是否启用缓存,需要实现IDBSessionCacheService方可起作用（默认为false）</param>
        /// <param name="tableNameSuffix">表名后缀,依次访问替代表、自身</param>
        /// <returns></returns>
        public IPropertyValueCollection GetObject(IDataOwner owner, TableSchema schema, long id, bool cache = false, params string[] tableNameSuffix)
        {
            // Read permission is checked against the schema's model type; a null owner skips the
            // check.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }

            IPropertyValueCollection result = null;

            var dbcacheService = this.GetService<IDBSessionCacheService>();

            // Selects only columns that are neither redundant nor secret and not marked NotExists,
            // so secret columns never appear in the returned collections. A null formatted name
            // becomes the empty string.
            string[] names = schema.Columns.Where(p => !p.IsRedundance && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists)
                                           .ToArray()
                                           .Select(p => p)
                                           .ToArray()
                                           .Select(p => DbService.GetFormatName(p.ColumnName) ?? "")
                                           .ToArray();

            // The long id is compared, as a string, with Table.IdColumn; a schema without an
            // IdColumn cannot be read this way.
            string key = schema.Table.IdColumn;
            if (string.IsNullOrEmpty(key))
            {
                throw new System.Exception("表" + schema.Table.Name + "的ID主键不存在");
            }

            // Without suffixes the base table is read. With suffixes, each table is tried in the
            // given order and the first one that returns a row wins: for suffixes "a" then "b", a
            // row present in both is taken from "a".
            if(tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                // Reads never request the transaction builder type. GetSqlBuilder still keys the
                // builder by the current transaction flag, so reads inside a transaction get a
                // separate builder stored under that flag.
                DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                                     .Select(names)
                                                     .Where(new ConditionExpression(key, OperatorType.Equal, id.ToString()))
                                                     .LimitForSelect(1, 0)
                                                     .Execute();

                // RestoreColumnName maps the result columns back using the schema before the rows
                // become PropertyValueRow objects; only the first row is returned, or null when
                // there is none.
                var objs = ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema));
                result = objs.Length == 0 ? null : objs[0];
            }
            else
            {
                foreach(var item in tableNameSuffix)
                {
                    DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name, item)
                                                     .Select(names)
                                                     .Where(new ConditionExpression(key, OperatorType.Equal, id.ToString()))
                                                     .LimitForSelect(1, 0)
                                                     .Execute();

                    var objs = ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema));
                    result = objs.Length == 0 ? null : objs[0];
                    if(result != null)
                    {
                        break;
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// 获取数据对象
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="key">数据对象主键值</param>
        /// <param name="cache">是否启用缓存,需要实现IDBSessionCacheService方可起作用（默认为false）</param>
        /// <param name="tableNameSuffix">表名后缀,依次访问替代表、自身</param>
        /// <returns></returns>
        public IPropertyValueCollection GetObject(IDataOwner owner, TableSchema schema, string key, bool cache = false, params string[] tableNameSuffix)
        {
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }

            IPropertyValueCollection result = null;

            var dbcacheService = this.GetService<IDBSessionCacheService>();

            string[] names = schema.Columns.Where(p => !p.IsRedundance && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists)
                                           .ToArray()
                                           .Select(p => p)
                                           .ToArray()
                                           .Select(p => DbService.GetFormatName(p.ColumnName) ?? "")
                                           .ToArray();

            // The string key is compared with Table.KeyColumn rather than IdColumn; a schema
            // without a key column throws here.
            string keyColumn = schema.Table.KeyColumn;
            if (string.IsNullOrEmpty(keyColumn))
            {
                throw new System.Exception("表" + schema.Table.Name + "的key主键不存在");
            }

            if (tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                SqlQuerier querier = GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                                     .Select(names)
                                                     .Where(new ConditionExpression(keyColumn, OperatorType.Equal, key));

                // The row limit follows the database's limit syntax. TopNoOffset uses
                // PaggingForSelect(0, 1) and LimitOffset uses LimitForSelect(1, 0); any other
                // SelectSqlLimit adds no limit, and the first returned row is taken.
                switch (DbService.SelectSqlLimit)
                {
                    case SelectSqlLimitType.TopNoOffset:
                        querier.PaggingForSelect(0, 1);
                        break;
                    case SelectSqlLimitType.LimitOffset:
                        querier.LimitForSelect(1, 0);
                        break;
                }

                DataTable dt = (DataTable)querier.Execute();
                var objs = ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema));
                result = objs.Length == 0 ? null : objs[0];
            }
            else
            {
                // Same first-match-wins walk over suffixes as the id overload, with the same
                // per-database limit choice.
                foreach (var item in tableNameSuffix)
                {
                    SqlQuerier querier = GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name, item)
                                                         .Select(names)
                                                         .Where(new ConditionExpression(keyColumn, OperatorType.Equal, key));

                    switch (DbService.SelectSqlLimit)
                    {
                        case SelectSqlLimitType.TopNoOffset:
                            querier.PaggingForSelect(0, 1);
                            break;
                        case SelectSqlLimitType.LimitOffset:
                            querier.LimitForSelect(1, 0);
                            break;
                    }
                    DataTable dt = (DataTable)querier.Execute();
                    var objs = ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema));
                    result = objs.Length == 0 ? null : objs[0];
                    if (result != null)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="whereExpression">条件表达式</param>
        public IPropertyValueCollection GetObject(IDataOwner owner, TableSchema schema, IExpression whereExpression, params string[] tableNameSuffix)
        {
            // Same Read check as the other lookups; a null owner is not checked.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }


            string[] columns = schema.Columns.Where(p => !p.IsRedundance && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists)
                                             .ToArray()
                                             .Select(p => p)
                                             .ToArray()
                                             .Select(p => DbService.GetFormatName(p.ColumnName) ?? "")
                                             .ToArray();

            IPropertyValueCollection result = null;
            if (tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                // Always uses LimitForSelect(1, 0), whatever DbService.SelectSqlLimit is, unlike
                // the string-key overload.
                DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                                     .Select(columns)
                                                     .Where(whereExpression)
                                                     .LimitForSelect(1, 0)
                                                     .Execute();
                var objs = ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema));
                result = objs.Length == 0 ? null : objs[0];
            }
            else
            {
                // Suffixed tables are tried in order, and the loop stops at the first one whose
                // query returns a row.
                foreach (var item in tableNameSuffix)
                {
                    DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name, item)
                                                         .Select(columns)
                                                         .Where(whereExpression)
                                                         .LimitForSelect(1, 0)
                                                         .Execute();

                    var objs = ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema));
                    result = objs.Length == 0 ? null : objs[0];
                    if (result != null)
                    {
                        break;
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// 获取数据对象数量
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="whereExpression">查询限制</param>
        /// <param name="tableNameSuffix">表名后缀业务参数</param>
        /// <returns>数据数量</returns>
        public long GetObjectCount(IDataOwner owner, TableSchema schema, IExpression whereExpression, params string[] tableNameSuffix)
        {
            // Read permission is required for counting as well as for fetching rows.
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }

            Int64 result = 0; ;
            // With no suffixes a single COUNT(*) runs on the base table.
            if (tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                result += GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                                     .Count("*")
                                                     .Where(whereExpression)
                                                     .Execute(0, true);
            }
            else
            {
                // Counts are summed over all given suffixes, not first-match: 3 matching rows
                // under suffix "a" and 4 under "b" give 7.
                foreach(var item in tableNameSuffix)
                {
                    result += GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name, item)
                                             .Count("*")
                                             .Where(whereExpression)
                                             .Execute(0, true);
                }
            }

            return result;
        }

        /// <summary>
        /// 获取数据对象集合
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        public IPropertyValueCollection[] GetObjects(IDataOwner owner, TableSchema schema, IExpression whereExpression, params string[] tableNameSuffix)
        {
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }

            // Same column filter as the single-object lookups; here the plain formatted names are
            // selected without aliases.
            string[] columns = schema.Columns.Where(p => !p.IsRedundance && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists)
                                             .ToArray()
                                             .Select(p => p)
                                             .ToArray()
                                             .Select(p => DbService.GetFormatName(p.ColumnName) ?? "")
                                             .ToArray();

            List<IPropertyValueCollection> result = new List<IPropertyValueCollection>();
            // With no suffixes only the base table is queried; every matching row is returned,
            // with no limit.
            if (tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                              .Select(columns)
                                              .Where(whereExpression)
                                              .Execute();

                result.AddRange(ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema)));
            }
            else
            {
                // Rows from every suffixed table are appended in suffix order, with no
                // de-duplication and no limit.
                foreach(var item in tableNameSuffix)
                {
                    DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name, item)
                                              .Select(columns)
                                              .Where(whereExpression)
                                              .Execute();
                    result.AddRange(ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema)));
                }
            }
 
            return result.ToArray();
        }


        /// <summary>
        /// 获取对象集合
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <param name="sort">排序</param>
        /// <param name="cache"></param>
        /// <param name="tableNameSuffix">表名后缀</param>
        public IPropertyValueCollection[] GetObjects(IDataOwner owner, TableSchema schema, IExpression whereExpression, SortCondition[] sort, bool cache = false, params string[] tableNameSuffix)
        {
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }

            // Here each column is selected with its ColumnAlias in single quotes, unlike the
            // unsorted overload, which selects plain formatted names.
            string[] columns = schema.Columns.Where(p => !p.IsRedundance && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists)
                                             .ToArray()
                                             .Select(p => p)
                                             .ToArray()
                                             .Select(p => DbService.GetFormatName(p.ColumnName) + " as '" + p.ColumnAlias + "'")
                                             .ToArray();

            List<IPropertyValueCollection> result = new List<IPropertyValueCollection>();
            if (tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                // The sort array goes to OrderBy unchanged, and all matching rows of the base
                // table are returned.
                DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                              .Select(columns)
                                              .Where(whereExpression)
                                              .OrderBy(sort)
                                              .Execute();
                result.AddRange(ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema)));
            }
            else
            {
                // Each suffixed table is sorted on its own; their rows are concatenated in suffix
                // order.
                foreach (var item in tableNameSuffix)
                {
                    DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name, item)
                                                  .Select(columns)
                                                  .Where(whereExpression)
                                                  .OrderBy(sort)
                                                  .Execute();
                    result.AddRange(ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema)));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 获取对象集合
        /// </summary>
        /// <param name="owner">数据所有者</param>
        /// <param name="schema">表格结构定义</param>
        /// <param name="whereExpression">条件表达式</param>
        /// <param name="sort">排序</param>
        /// <param name="limit">Limit</param>
        /// <param name="offset">Offset</param>
        /// <param name="cache">是否启用缓存</param>
        /// <param name="tableNameSuffix">表名后缀，业务参数</param>
        public IPropertyValueCollection[] GetObjects(IDataOwner owner, TableSchema schema, IExpression whereExpression, SortCondition[] sort, int limit, int offset = 0, bool cache = false, params string[] tableNameSuffix)
        {
            if (owner != null && !owner.Check(schema.Owner.Owner, ModelCURDFlag.Read))
            {
                throw new ArgumentNullException("Current DataOwner(" + owner.ToString() + ") Has No Read Perssmison");
            }

            // Same aliased column list as the sorted overload.
            string[] columns = schema.Columns.Where(p => !p.IsRedundance && !p.IsSecret && p.ColumnExist != ColumnExistState.NotExists)
                                             .ToArray()
                                             .Select(p => p)
                                             .ToArray()
                                             .Select(p => DbService.GetFormatName(p.ColumnName) + " as '" + p.ColumnAlias + "'")
                                             .ToArray();

            List<IPropertyValueCollection> result = new List<IPropertyValueCollection>();
            if (tableNameSuffix == null || tableNameSuffix.Length == 0)
            {
                // limit and offset go straight to LimitForSelect, whatever
                // DbService.SelectSqlLimit is.
                DataTable dt = (DataTable)GetSqlBuilder(IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter).Table(schema.Table.Name)
                                              .Select(columns)
                                              .Where(whereExpression)
                                              .OrderBy(sort)
                                              .LimitForSelect(limit, offset)
                                              .Execute();
                result.AddRange(ConvertToObjects(schema.Owner, dt.RestoreColumnName(schema)));
            }
            else
            {
                // Any non-empty suffix list throws NotImplementedException, even a single suffix.
                throw new NotImplementedException("分表存储，分页查询未实现");
            }

            return result.ToArray();
        }

        /// <summary>
        /// 将数据转换为对象。
        /// </summary>
        /// <param name="dt">来源DataTable</param>
        /// <returns></returns>
        private IPropertyValueCollection[] ConvertToObjects(IMyType myType, DataTable dt)
        {
            // A null table yields an empty array, so callers can use AddRange or Length without a
            // null check. Each row becomes a PropertyValueRow bound to the model type, in row
            // order.
            if (dt == null)
            {
                return new IPropertyValueCollection[0];
            }

            PropertyValueRow[] result = new PropertyValueRow[dt == null ? 0 : dt.Rows.Count];

            int index = 0;

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    result[index] = new PropertyValueRow(myType, row);
                    index++;
                }
            }

            return result;
        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="dbName">数据库名称</param>
        /// <returns></returns>
        public int CreateDB(string dbName)
        {
            // Sends a CREATE DATABASE IF NOT EXISTS statement with dbName inserted as given and no
            // table prefix applied; the return value is what DbService.Execute reports.
            return DbService.Execute(ExceptionHandler, "create database if not EXISTS " + dbName + ";", SqlQueryType.Create, CommandType.Text);
        }

        /// <summary>
        /// 获取数据库表格结构
        /// </summary>
        /// <param name="tableNames">表格名称集合</param>
        /// <returns></returns>
        public TableSchema[] GetDbTableSchemas(params string[] tableNames)
        {
            // Each requested name gets TableNamePreFix, so callers pass logical names: with prefix
            // "t_", "user" is looked up as "t_user".
            var names = new List<string>();

            foreach (var item in tableNames)
            {
                names.Add(TableNamePreFix + item);
            }

            return DbService.GetDbTableSchemas(names.ToArray());
        }

        public int CreateTable(TableSchema ts, TableExistOperationType drop = TableExistOperationType.Alter)
        {
            // Forwards with an empty suffix; Alter is the mode used when drop is omitted.
            return CreateTable(ts, "", drop);
        }

        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public int CreateTable(TableSchema ts, string tableNameSuffix = "", TableExistOperationType drop = TableExistOperationType.Alter)
        {
            int result = 0;

            // A null schema creates nothing and returns 0. The prefix and suffix are handed
            // separately to the database service, which builds the physical name.
            if (ts != null)
            {
                result = DbService.CreateTable(ExceptionHandler, ts, TableNamePreFix, tableNameSuffix, drop);
            }

            return result;
        }

        /// <summary>
        /// 检查数据库对象是否存在
        /// </summary>
        /// <param name="objectName">表格名称</param>
        /// <param name="objectType">对象类型</param> 
        /// <returns></returns>
        public bool ExistsDBObject(string objectName, DbObjectType objectType)
        {
            bool result = false;
            // Only tables, views, procedures and functions are looked up, each through
            // DbService.GetTables with the name as given and no prefix. Any other object type
            // returns false without a query.
            if (objectType == DbObjectType.Table || objectType == DbObjectType.View || objectType == DbObjectType.Procedure || objectType == DbObjectType.Function)
            {
                DataTable table = DbService.GetTables(objectName);
                result = table != null && table.Rows.Count > 0;
            }

            return result;
        }

        /// <summary>
        /// 根据类型同步表格
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="tableNameSuffix">表名后缀</param>
        public void SynchroDbSchema(TableSchema ts, string tableNameSuffix = "")
        {
            // A null schema is ignored without reporting.
            if (ts == null)
            {
                return;
            }

            // A division-routed type needs a suffix to name its physical table. A missing suffix
            // is reported through the hook and the method returns instead of throwing.
            if (ts.DivisionTableRoute != null && string.IsNullOrEmpty(tableNameSuffix))
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S1102, ts.Table.Name, "该表对应类型设置了分表路由特性（DivisionTableRouteAttribute），tableNameSuffix参数不能为空")
                    .Submit(OperationType.CommitAndError);
                return;
            }

            try
            {
                // The physical name is built here as prefix + table + suffix: prefix "t_", table
                // "order" and suffix "_01" give "t_order_01". That exact name is passed to
                // GetDbTableSchemas on the service, bypassing this class's prefixing overload.
                string tableName = TableNamePreFix + ts.Table.Name + tableNameSuffix;
                TableSchema[] result = DbService.GetDbTableSchemas(tableName);

                // TableExists is written on the model schema itself. When one schema serves
                // several suffixed tables, it reflects the last table synchronized.
                ts.Table.TableExists = result.Length > 0 ? true : false;

                if (result.Length == 0)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S1102, ts.Table.Name, "表" + tableName + "不存在。")
                        .Submit(OperationType.CommitAndError);
                    return;
                }

                // Only the first returned schema is compared with the model.
                SynchroDb(ts, result[0]);
            }
            catch (System.Exception ex)
            {
                // Any failure during lookup or comparison is reported through the hook and
                // swallowed, so synchronization never throws to the caller.
                new ExceptionHook<MetaCodes>(MetaCodes.S1102, ts.Table.Name, ex.ToString()).Submit(OperationType.CommitAndError);
            }
        }

        /// <summary>
        /// 根据数据库表进行模型验证
        /// </summary>
        /// <param name="modelTableSchema">模型表格</param>
        /// <param name="dbTableSchema">数据库表格</param>
        private void SynchroDb(TableSchema modelTableSchema, TableSchema dbTableSchema)
        {
            // Database columns are indexed by exact name. TryAdd keeps the first of any duplicate
            // names, and the default comparer is case-sensitive, so model column "Name" does not
            // match database column "name".
            ConcurrentDictionary<string, ITableField> columns = new ConcurrentDictionary<string, ITableField>();

            foreach (ITableField column in dbTableSchema.Columns)
            {
                columns.TryAdd(column.ColumnName, column);
            }

            foreach (ITableField column in modelTableSchema.Columns)
            {
                // Redundant model columns are neither checked nor given a ColumnExist state here.
                if (column.IsRedundance)
                {
                    continue;
                }

                // This is the state that Insert, Update and the reads consult to skip columns. A
                // model column with an empty name is always marked NotExists.
                column.ColumnExist = !string.IsNullOrEmpty(column.ColumnName) && columns.ContainsKey(column.ColumnName) ? ColumnExistState.Exists : ColumnExistState.NotExists;
                if (column.ColumnExist == ColumnExistState.NotExists)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.S1100, modelTableSchema.Table.Name, column.ColumnName).Submit(OperationType.CommitAndError);
                    continue;
                }

                // CheckTableField decides whether the two definitions agree; only disagreements
                // reach the logging below.
                if (DbService.CheckTableField(column, columns[column.ColumnName]))
                {
                    continue;
                }

                // Mismatches are only logged, never corrected. Lengths, scales and millisecond
                // precision from both sides go into the message, and types other than Int, String,
                // Numeric and DateTime are not reported.
                switch (column.DataType)
                {
                    case BaseDataType.Int:
                        new LogHook<MetaCodes>(MetaCodes.S1103, dbTableSchema.Table.Name, column.ColumnName, columns[column.ColumnName].Length.ToString(), column.Length.ToString()).Error();
                        break;
                    case BaseDataType.String:
                        new LogHook<MetaCodes>(MetaCodes.S1104, dbTableSchema.Table.Name, column.ColumnName, columns[column.ColumnName].Length.ToString(), column.Length.ToString()).Error();
                        break;
                    case BaseDataType.Numeric:
                        new LogHook<MetaCodes>(MetaCodes.S1105, dbTableSchema.Table.Name, column.ColumnName, columns[column.ColumnName].Length.ToString(), columns[column.ColumnName].Scale.ToString(), column.Length.ToString(), column.Scale.ToString()).Error();
                        break;
                    case BaseDataType.DateTime:
                        new LogHook<MetaCodes>(MetaCodes.S1106, dbTableSchema.Table.Name, column.ColumnName, columns[column.ColumnName].Length.ToString(), columns[column.ColumnName].PrecisionMS.ToString(), column.Length.ToString(), column.PrecisionMS.ToString()).Error();
                        break;
                    default:
                        continue;
                }
                continue;
            }
        }

        /// <summary>
        /// 创建视图
        /// </summary>
        /// <param name="baseTable">视图根表</param>
        /// <param name="sbuTables">视图关系表集合</param> 
        /// <param name="drop">表存在时的操作类型</param>
        /// <returns></returns>
        public int CreateView(TableSchema baseTable, ITable[] sbuTables, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            // The prefix is passed so the database service can resolve the physical names of the
            // base and related tables.
            return DbService.CreateView(ExceptionHandler, baseTable, sbuTables, TableNamePreFix, drop);
        }

        /// <summary>
        /// 创建视图
        /// </summary>
        /// <param name="view">视图</param> 
        /// <param name="drop">表存在时的操作类型</param> 
        /// <returns></returns>
        public int CreateView(TableSchema view, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            // A schema that is not a view creates nothing and returns 0.
            if (!view.Table.IsView)
            {
                return 0;
            }

            return DbService.CreateView(ExceptionHandler, view, TableNamePreFix, drop);

        }

        private void ExceptionHandler(DbExceptionMessage message)
        {
        }

        /// <summary>
        /// 复制对象属性
        /// </summary>
        /// <param name="target">目标对象</param>
        /// <param name="obj">源对象</param>
        /// <returns></returns>
        public static object CopyObject(Type target, object obj)
        {
            // Copies by an XML round trip. obj is serialized with its runtime type under a root
            // element named "root", then read back as target. Only members XmlSerializer handles,
            // with matching element names, carry over, and a null obj throws at GetType.
            object result = null;
            MemoryStream stream = new MemoryStream();
            try
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType(), new XmlRootAttribute("root"));
                serializer.Serialize(stream, obj);
                // The stream must be rewound to the start, or deserialization would begin at the
                // end of the written XML.
                stream.Position = 0;

                XmlSerializer serializer1 = new XmlSerializer(target, new XmlRootAttribute("root"));
                result = serializer1.Deserialize(stream);
            }
            finally
            {
                // The stream is closed in finally, so a serialization failure still releases it.
                stream.Close();
            }

            return result;
        }

        /// <summary>
        /// 设置和获取变量值。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object this[string name]
        {
            get
            {
                // Reads and writes share the upper-casing of GetAttribute and SetAttribute, so
                // this["name"] and this["NAME"] address one entry.
                return this.GetAttribute(name);
            }
            set
            {
                this.SetAttribute(name, value);
            }

        }

        /// <summary>
        /// 设置变量值。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public void SetAttribute(string name, object value)
        {
            // Names are upper-cased, so lookups ignore case, and a null name throws at ToUpper.
            // Setting an existing name replaces its value, and null values are stored like any
            // other.
            string variable = name.ToUpper();
            if (_variables.ContainsKey(variable))
            {
                _variables[variable] = value;
            }
            else
            {
                _variables.Add(variable, value);
            }
        }

        /// <summary>
        /// 获取变量值。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetAttribute(string name)
        {
            // A missing name and a stored null both return null, so the two cannot be told apart
            // here.
            var variable = name.ToUpper();
            if (_variables.ContainsKey(variable))
            {
                return _variables[variable];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 创建SqlBuilder对象.
        /// </summary>
        /// <param name="type">构造方式</param>
        /// <returns></returns>
        public SqlBuilder CreateSqlBuilder(SqlBuilderType type = SqlBuilderType.UsingParameter, Action<DbExceptionMessage> exceptionAction = null)
        {
            // Returns a new builder on each call that is not stored in the thread data, so it is
            // not tied to the session's transactions. It uses parameters only for UsingParameter;
            // NotParameter and ForTransaction both produce a builder without parameters.
            return new SqlBuilder(DbService, this.TableNamePreFix, type == SqlBuilderType.UsingParameter, exceptionAction, IsDebug);
        }

        private SqlBuilder GetSqlBuilder(SqlBuilderType type = SqlBuilderType.UsingParameter, bool createNew = true, Action<DbExceptionMessage> exceptionAction = null)
        {
            // Resolves the current transaction flag: the empty flag when none is open, otherwise
            // the innermost flag from Peek. Calls inside nested transactions therefore share the
            // builder of the most recent BeginTransaction.
            var key = "is_trans_" + this.Token;
            var stack = GetData<Stack<string>>(key, ServiceLifeScope.Thread);
            if (stack == null || stack.Count == 0)
            {
                return GetSqlBuilder("", type, createNew, exceptionAction);
            }

            return GetSqlBuilder(stack.Peek(), type, createNew, exceptionAction);
        }

        private SqlBuilder GetSqlBuilder(string key, SqlBuilderType type = SqlBuilderType.UsingParameter, bool createNew = true, Action<DbExceptionMessage> exceptionAction = null)
        {
            //token和builderKey一样可以用来标识每次单独的连接.
            //注意:非.net core的transcontext的dictionary并不是线程安全的。
            var builderKey = "builder_" + this.Token + "_" + (int)type + "_" + key;
            // With Token "abc", a type whose numeric value is n and flag "f", the key is
            // "builder_abc_n_f". Outside a transaction the flag is empty and the key ends in "_",
            // so one builder per token and type is reused across calls.
            var result = this.GetData<SqlBuilder>(builderKey, ServiceLifeScope.Thread);
            // With createNew false a missing builder returns null; Commit and Cancel check for
            // that null. New builders get this session's prefix and use parameters only for the
            // UsingParameter type.
            if (result == null && createNew)
            {
                result = new SqlBuilder(DbService, this.TableNamePreFix, type == SqlBuilderType.UsingParameter, exceptionAction, IsDebug);
                SetData(builderKey, result, ServiceLifeScope.Thread);
            }
            return result;
        }

        /// <summary>
        /// 获取数据服务对象
        /// </summary>
        /// <returns></returns>
        public virtual IDatabaseService GetDbService()
        {
            // Virtual, so a derived session can supply another service. DbService calls this on
            // every access, while Brackets reads the field directly.
            if (this._dbService == null && this._dbService == null)
            {
                throw new System.Exception("IDatabaseService is not exist.");
            }
            return _dbService;
        }

        /// <summary>
        /// 获取服务请求参数。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetData<T>(string key)
        {
            // The stored object is cast to T, so a stored value of another type throws
            // InvalidCastException; a null result stays null for reference types and throws for a
            // non-nullable value type.
            return (T)GetData(key);
        }

        /// <summary>
        /// 获取服务请求参数。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="proxcy"></param>
        /// <returns></returns>
        public T GetData<T>(string key, ServiceLifeScope proxcy)
        {
            // Same cast, reading from the scope named by proxcy; the transaction code calls this
            // with ServiceLifeScope.Thread.
            return (T)GetData(key, proxcy);
        }

        /// <summary>
        /// 删除Timer.
        /// </summary>
        /// <param name="key">key。</param>
        /// <returns></returns>
        public int DropTimer(string key)
        {
            // Forwards to the database service and returns its result unchanged.
            return DbService.DropTimer(key);
        }

        /// <summary>
        /// DB Timer是否否可用。
        /// </summary>
        /// <param name="key">timer定义（Key）</param>
        /// <returns></returns>
        public int SetTimerEnable(string key, bool enable)
        {
            // Forwards the enable flag for the named timer to the database service.
            return DbService.SetTimerEnable(key, enable);
        }

        /// <summary>
        /// 执行Timer定义
        /// </summary>
        /// <param name="key">EventDefinition对应的TimerKey</param>
        /// <param name="schedule">timer调度事件定义</param>
        /// <param name="drop">有相同Key时,是否开启删除。</param>
        /// <param name="enable">定义是否可用</param>
        /// <param name="selfDestruct">是否自毁执行</param>
        /// <param name="commandTextList">执行的命令集合</param>
        /// <returns></returns>
        public int ExecuteAt(string key, ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct, params string[] commandTextList)
        {
            // All arguments, including the command list, go to DbService.ExecuteAt unchanged;
            // drop, enable and selfDestruct are interpreted there.
            return DbService.ExecuteAt(key, schedule, drop, enable, selfDestruct, commandTextList);
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }

}
