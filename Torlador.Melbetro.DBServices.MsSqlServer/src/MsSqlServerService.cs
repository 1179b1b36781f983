/*
 * Turns table, union-view and join-view models into SQL Server DDL and reads SQL Server catalog
 * data, on top of the shared DatabaseService base. The constructors store a connection string and
 * a server version; connections are opened from that string, and the version feeds
 * TableNameMember, which the catalog query in GetTables uses. GetInitialTableSql reads the live
 * table through GetDbTableSchemas and then builds create, alter, rename or drop-column statements,
 * asking GetColumnSql for each column's type text, which in turn uses ConvertToDbTypeName. Each
 * DDL builder returns an array of statements, with a guarded drop placed before the create when
 * Drop mode is asked for.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using Microsoft.Data.SqlClient;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;


namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// SQL Server provider: SqlClient objects for access, sysobjects and syscolumns for schema
    /// reads, and T-SQL text for DDL generation.
    /// </summary>
    public class MsSqlServerService : DatabaseService
    {
        /// <summary>
        /// Empty until a connection-string constructor sets it. Only the first constructor leaves
        /// it empty, and GetHost and CreateConnection then work on that empty string.
        /// </summary>
        string _connectionString = "";

        #region 枚举

        /// <summary>
        /// The numeric values are the release years, so an int cast of a member gives that year.
        /// </summary>
        public enum VersionType
        {
            V2000 = 2000,
            V2005 = 2005,
            V2008 = 2008,
            V2012 = 2012
        }

        /// <summary>
        /// Maps SQL Server xtype codes to type names. ConvertToSqlDbType relies on each member name
        /// being "X" followed by a type name that SqlDbType can parse.
        /// </summary>
        private enum XType
        {
            Ximage = 0x22,
            Xtext = 0x23,
            Xuniqueidentifier = 0x24,
            Xtinyint = 0x30,
            Xsmallint = 0x34,
            Xint = 0x38,
            Xsmalldatetime = 0x3a,
            Xreal = 0x3b,
            Xmoney = 60,
            Xdatetime = 0x3d,
            Xfloat = 0x3e,
            Xsql_variant = 0x62,
            Xntext = 0x63,
            Xbit = 0x68,
            Xdecimal = 0x6a,
            Xnumeric = 0x6c,
            Xsmallmoney = 0x7a,
            Xbigint = 0x7f,
            Xvarbinary = 0xa5,
            Xvarchar = 0xa7,
            Xbinary = 0xad,
            Xchar = 0xaf,
            Xtimestamp = 0xbd,
            Xnvarchar = 0xe7,
            Xnchar = 0xef,
            Xxml = 0xf1,
            Xsysname = 0xe7,

        }

        #endregion

        /// <summary>
        /// Defaults to V2000 and changes only through the connection-string constructor, because
        /// the DBVersion setter is private.
        /// </summary>
        private VersionType _dbVersion = VersionType.V2000;

        public override string LimitVersion => "1.0";

        public override SelectSqlLimitType SelectSqlLimit
        {
            get { return SelectSqlLimitType.TopNoOffset; }
        }

        public override DeleteSqlLimitType DeleteSqlLimit
        {
            get { return DeleteSqlLimitType.Top; }
        }

        public Melbetro.DBServices.MsSqlServerService.VersionType DBVersion
        {
            get => _dbVersion;
            private set => _dbVersion = value;
        }

        /// <summary>
        /// The column of sysobjects that GetTables filters on and returns as ALIAS: NAME for
        /// every configured server version (sysobjects has no table_name column).
        /// </summary>
        private string TableNameMember
        {
            get
            {
                switch (DBVersion)
                {
                    case VersionType.V2000:
                        return "NAME";
                    case VersionType.V2005:
                        return "NAME";
                    case VersionType.V2008:
                    case VersionType.V2012:
                       return "NAME";
                    default:
                        return "NAME";
                }
            }
        }
        public override bool IsTimeStamp
        {
            get { return true; }
        }

        /// <summary>
        /// Base constructor of the chain. It marks the service as SQL Server and leaves the
        /// connection string empty and the version at V2000.
        /// </summary>
        public MsSqlServerService(Log.ILogService logService, Exception.OperationType operationType = Exception.OperationType.CommitAndError):
            base(logService, operationType)
        {
            DBType = DatabaseType.MSSqlServer;
        }
        /// <summary>
        /// Builds "Data Source = ...;Initial Catalog = ...;User Id = ...;Password = ...;" from the
        /// parts, then hands it to the connection-string constructor. That constructor in turn
        /// calls the logger constructor.
        /// </summary>
        public MsSqlServerService(string dataSource, string database, string user, string pwd, VersionType dbVersion, Log.ILogService logService, Exception.OperationType operationType = Exception.OperationType.CommitAndError):
            this(string.Format("Data Source = {0};Initial Catalog = {1};User Id = {2};Password = {3};", dataSource, database, user, pwd), dbVersion, logService, operationType)
        {

        }
        /// <summary>
        /// Runs the logger constructor first, so DBType is set before the connection string and the
        /// version are stored.
        /// </summary>
        public MsSqlServerService(string connenctionString, VersionType dbVersion, Log.ILogService logService, Exception.OperationType operationType = Exception.OperationType.CommitAndError):
            this(logService, operationType)
        {
            _connectionString = connenctionString;
            DBVersion = dbVersion;
        }

        public override string GetConnectionString()
        {
            return _connectionString;
        }

        public override string GetHost()
        {
            // Returns the text after the first "=" in the first ";"-separated segment, spaces
            // included. For "Data Source = srv;Initial Catalog = db;" that is " srv". This only
            // works when the data source is the first key of the string.
            return _connectionString.Split(";")[0].Split("=")[1];
        }

        public override IDbConnection CreateConnection()
        {
            return new SqlConnection(_connectionString);
        }

        public override IDbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }

        /// <summary>
        /// 将基础类型转换为数据库特效的类型
        /// </summary>
        public override string ConvertToDbTypeName(BaseDataType dataType)
        {
            string type = "";
            switch (dataType)
            {
                case BaseDataType.Char:
                    type = "char";
                    break;
                case BaseDataType.DateTime:
                    type = "datetime";
                    break;
                case BaseDataType.Int:
                    type = "int";
                    break;
                case BaseDataType.Numeric:
                    type = "numeric";
                    break;
                case BaseDataType.String:
                    type = "varchar";
                    break;
                case BaseDataType.Text:
                    type = "text";
                    break;
                // Any BaseDataType not listed, including unknown values, becomes varchar.
                // GetColumnSql then sends it to its StringTypeAttribute branch.
                default:
                    type = "varchar";
                    break;
            }
            return type;
        }

        /// <summary>
        /// Produces the statements that bring the named table in line with the model. Return gives
        /// null when the table exists. Drop gives a guarded drop followed by a full create. Other
        /// modes alter an existing table column by column, and AlterAndDropColumn also drops
        /// database columns the model lacks. A missing table always gets a create. The physical
        /// name is prefix + model table name + suffix.
        /// </summary>
        public override string[] GetInitialTableSql(Torlador.Melbetro.ORM.DBSchema.TableSchema tableSchema, string tableNamePrefix, string tableNameSuffix, TableExistOperationType drop, DbObjectType type = DbObjectType.Table)
        {
            if (tableSchema == null)
            {
                throw new System.Exception("This tableSchema is null.");
            }
            if (tableSchema.Table.Name == "")
            {
                throw new System.Exception("This tableSchema's 'TableName' is null.");
            }
            if (tableSchema.Columns.Length == 0)
            {
                throw new System.Exception("This tableSchema has no data column.");
            }
            StringBuilder result = new StringBuilder();
            bool hasCommon = false;
            ITable table = tableSchema.Table;
            var tableName = tableNamePrefix + table.Name + tableNameSuffix;
            // Reads the live schema of the prefixed table name. An empty array means the table
            // does not exist yet, which sends control to the create branch further down.
            var tableSchemas = GetDbTableSchemas(tableName);
            // old names of the columns renamed below: the drop of columns the model lacks leaves them
            var renamed = new List<string>();

            if (tableSchemas.Length > 0 && drop == TableExistOperationType.Return)
            {
                return null;
            }
            else if (tableSchemas.Length > 0 && drop != TableExistOperationType.Drop)
            {
                // Alter path: each model column is matched by name against the live table, and at
                // most one statement is emitted per column.
                AlterTypes mstype = AlterTypes.Add;

                TableSchema dbTableSchema = tableSchemas[0];
                int i = -1;
                foreach (ITableField table_FIELD in tableSchema.Columns)
                {
                    i++;
                    mstype = AlterTypes.Add;
                    //存在，做更改操作
                    var dbField = dbTableSchema.GetColumn(table_FIELD.ColumnName);
                    // A column present under its model name is rewritten only when its type,
                    // string length, nullability, uniqueness or scale differ. Length is compared
                    // only for String columns.
                    if (dbField != null)
                    {

                        // The alter-column text comes from GetColumnSql in Modify mode, so no
                        // DEFAULT or IDENTITY clause is written; such clauses are emitted only for
                        // new columns.
                        if (dbField.DataType != table_FIELD.DataType ||
                            (dbField.DataType == BaseDataType.String && (dbField.Length != table_FIELD.Length)) |
                            dbField.NotNull != table_FIELD.NotNull ||
                            dbField.Unique != table_FIELD.Unique ||
                            dbField.Scale != table_FIELD.Scale
                            )
                        {
                            mstype = AlterTypes.Modify;

                            result.Append("alter table ");
                            result.Append(tableName);
                            result.Append(" alter column ");
                            result.Append(base.Brackets[0] + table_FIELD.ColumnName + base.Brackets[1]);
                            result.Append(" ");
                            result.Append(GetColumnSql(table_FIELD, mstype, false));
                            result.Append(";\r\n");
                        }
                    }
                    else
                    {
                        //Rename的情况
                        var oldName = table_FIELD.GetOwnerCustomerAttribute<OldNameAttribute>();
                        // A column missing under its new name but carrying OldNameAttribute is
                        // treated as a rename when the old column still exists in the database.
                        if (oldName != null)
                        {
                            if (dbTableSchema.GetColumn(oldName.OldName) != null)
                            {
                                mstype = AlterTypes.Modify;
                                // Stores the database's own spelling of the old name, so the
                                // AlterAndDropColumn pass below does not drop the column being
                                // renamed.
                                renamed.Add(dbTableSchema.GetColumn(oldName.OldName).ColumnName);

                                result.Append("alter table ");
                                result.Append(tableName);
                                result.Append(" alter column ");
                                result.Append(base.Brackets[0] + oldName.OldName + base.Brackets[1]);
                                result.Append(" ");
                                result.Append(GetColumnSql(table_FIELD, mstype, false));
                                // The type change is applied under the old name first, then
                                // sp_rename moves it to the new name. For table T, old name A and
                                // new name B this yields "exec sp_rename 'T.A', 'B', 'COLUMN';".
                                result.Append(";\r\nexec sp_rename '" + tableName + "." + oldName.OldName + "', '");
                                result.Append(table_FIELD.ColumnName + "', 'COLUMN'");
                                result.Append(";\r\n");
                            }
                            else
                            {
                                // The old column is gone too, so the column is added fresh. In
                                // this branch the key flag is passed, so an identity key gets a
                                // primary key clause.
                                mstype = AlterTypes.Add;
                                result.Append("alter table ");
                                result.Append(tableName);
                                result.Append(" add ");
                                result.Append(base.Brackets[0] + table_FIELD.ColumnName + base.Brackets[1]);
                                result.Append(" ");
                                result.Append(GetColumnSql(table_FIELD, mstype, tableSchema.IsKeyField(table_FIELD)));
                                result.Append(";\r\n");
                            }
                        }
                        else
                        {
                            // Plain new column. GetColumnSql gets the default key flag of false
                            // here.
                            mstype = AlterTypes.Add;
                            result.Append("alter table ");
                            result.Append(tableName);
                            result.Append(" add ");
                            result.Append(base.Brackets[0] + table_FIELD.ColumnName + base.Brackets[1]);
                            result.Append(" ");
                            result.Append(GetColumnSql(table_FIELD, mstype));
                            result.Append(";\r\n");
                        }
                    }

                }
            }


            // In DROP_ALTER mode, every database column that has no matching model column, and is
            // not the old name of a renamed one, is dropped.
            if (tableSchemas.Length > 0 && drop == TableExistOperationType.AlterAndDropColumn)
            {
                // Runs after the alter statements, so the drop-column statements come after any
                // rename in the same text.
                TableSchema dbTableSchema = tableSchemas[0];
                foreach (ITableField dbField in dbTableSchema.Columns)
                {
                    var modelField = tableSchema.GetColumn(dbField.ColumnName);
                    // For example, with database columns A, B, C, a model with A and D, and D
                    // renamed from B, only C is dropped.
                    if (modelField == null && !renamed.Contains(dbField.ColumnName))
                    {
                        result.AppendFormat("alter table {0} drop column {1}; ", tableName, GetFormatName(dbField.ColumnName));
                    }
                }
            }

            // Builds a full create when the table is missing, or after the drop in Drop mode. Drop
            // mode skips the alter branch above, so the builder holds only the create here.
            if (tableSchemas.Length == 0 || drop == TableExistOperationType.Drop)
            {
                result.Append("Create Table ");
                // The table name is wrapped in literal square brackets, while column names use the
                // base class's Brackets pair.
                result.Append("[" + tableName + "]");
                result.Append(" ( ");
                foreach (ITableField columnSchema in tableSchema.Columns)
                {
                    if (hasCommon)
                    {
                        result.Append(", \r\n");
                    }
                    result.Append(base.Brackets[0] + columnSchema.ColumnName + base.Brackets[1]);
                    result.Append(" ");
                    result.Append(GetColumnSql(columnSchema, AlterTypes.Add, tableSchema.IsKeyField(columnSchema)));
                    hasCommon = true;
                }
                result.Append(" )");
            }

            // The drop is returned as a separate first element. The object_id lookup with xtype
            // 'U' keeps it from failing when the table is absent.
            if (drop == TableExistOperationType.Drop)
            {

                // The guard matches xtype='U', a user table, which the statement drops.
                string sql_drop = $"if exists (select * from sysobjects where id = object_id('{tableName}') and xtype='U') begin drop TABLE {tableName}; end ";

                string[] sqls = new string[]
                {
                    sql_drop,
                    result.ToString(),
                };
                return sqls;
            }
            else
            {
                // In the alter modes this single element can hold several statements separated by
                // ";" and line breaks, or an empty string when no column differs.
                string[] sqls = new string[]
                {
                    result.ToString()
                };
                return sqls;
            }
        }

        /// <summary>
        /// 把列转换为字段sql
        /// </summary>
        private string GetColumnSql(ITableField field, AlterTypes type, bool isKey = false)
        {
            // Builds the type text plus any IDENTITY, DEFAULT or key clauses for one column. Each
            // type needs its matching data-type attribute on the field, and a missing attribute
            // throws with the column name.
            StringBuilder result = new StringBuilder();
            string sqlType = ConvertToDbTypeName(field.DataType);

            switch (sqlType)
            {
                case "int":
                    IntegerTypeAttribute intType = (IntegerTypeAttribute)field.GetDataTypeAttribute<IntegerTypeAttribute>();
                    if (intType == null)
                    {
                        throw new System.Exception(field.ColumnName + "未设置IntegerTypeAttribute。");
                    }

                    // An integer length above 10 digits becomes bigint. Length 11 gives "bigint ",
                    // and length 10 gives "int ".
                    if (intType.Length > 10)
                    {
                        result.Append("bigint ");
                    }
                    else
                    {
                        result.Append("int ");
                    }
                    // Identity and defaults are written only in Add mode. Identity takes
                    // precedence, so an identity column never gets a DEFAULT. A default is written
                    // only when its text is non-empty.
                    if (type == AlterTypes.Add)
                    {
                        if (intType.Identity)
                        {
                            // IDENTITY starts at 1 and steps by 1. The primary key clause is added
                            // only when the caller flags the column as a key.
                            result.Append(" IDENTITY(1,1) " + (isKey ? " primary key " : ""));
                        }
                        else if (intType.DefaultValue != null && !string.IsNullOrEmpty(intType.DefaultValue.ToString()))
                        {
                            result.Append(" DEFAULT " + intType.DefaultValue?.ToString() + " ");
                        }
                    }

                    break;
                case "numeric":

                    NumericTypeAttribute numericType = (NumericTypeAttribute)field.GetDataTypeAttribute<NumericTypeAttribute>();
                    if (numericType == null)
                    {
                        throw new System.Exception(field.ColumnName + "未设置NumericTypeAttribute。");
                    }
                    // Precision and scale come from the attribute. Length 18 and Scale 2 give
                    // "numeric(18,2) ".
                    result.Append("numeric(");
                    result.Append(numericType.Length);
                    result.Append(",");
                    result.Append(numericType.Scale);
                    result.Append(") ");

                    break;
                case "datetime":
                    DateTimeTypeAttribute dateTimeType = (DateTimeTypeAttribute)field.GetDataTypeAttribute<DateTimeTypeAttribute>();
                    if (dateTimeType == null)
                    {
                        throw new System.Exception(field.ColumnName + "未设置DateTimeTypeAttribute。");
                    }

                    result.Append("datetime ");
                    // LOCALTIME maps to GETDATE(). The NULL default is written only for nullable
                    // columns. Defaults are only emitted when a column is being added: an alter
                    // column takes none.
                    if (type == AlterTypes.Add && dateTimeType.DefaultValue != null && dateTimeType.DefaultValue is DateTimeDefaultValueTypes)
                    {
                        var defaultValueType = (DateTimeDefaultValueTypes)dateTimeType.DefaultValue;
                        if (defaultValueType == DateTimeDefaultValueTypes.CurrentTimeSpan)
                        {
                            result.Append(string.Format(" DEFAULT (GETDATE())"));
                        }
                        if (defaultValueType == DateTimeDefaultValueTypes.Null && !field.NotNull)
                        {
                            result.Append("NULL DEFAULT NULL");
                        }
                    }
                    else if (type == AlterTypes.Add && (dateTimeType.DefaultValue == null || dateTimeType.DefaultValue is string))
                    {
                        // Reached in Add mode when the default is null or a string. A string is
                        // quoted as given, and a null default writes the fixed literal shown.
                        result.Append(string.Format(" DEFAULT '{0}'", dateTimeType.DefaultValue == null ? "1970-01-01 08:00:01" : dateTimeType.DefaultValue));
                    }


                    break;
                case "char":
                    var charType = field.GetDataTypeAttribute<CharTypeAttribute>();
                    if (charType == null)
                    {
                        throw new System.Exception(field.ColumnName + "未设置CharTypeAttribute。");
                    }
                    // Written without a length, so the attribute is checked for presence only and
                    // its values are not read.
                    result.Append("char ");
                    break;
                default:

                    StringTypeAttribute stringType = (StringTypeAttribute)field.GetDataTypeAttribute<StringTypeAttribute>();
                    if (stringType == null)
                    {
                        throw new System.Exception(field.ColumnName + "未设置StringTypeAttribute。");
                    }

                    // The length comes straight from StringTypeAttribute. Length 50 gives
                    // "varchar(50) ".
                    result.Append("varchar(");
                    result.Append(stringType.Length);
                    result.Append(") ");
                    break;
            }
            // Unique is checked after every type branch, so any unique column, including in Modify
            // mode, ends with a not-null primary key clause.
            if (field.Unique)
            {
                result.Append(" not null Primary Key ");
            }

            return result.ToString();

        }



        /// <summary>
        /// Builds a view whose rows are the union of the same column list selected from each
        /// sub-table. The sub-table names are prefixed, but the view name is the base table's
        /// unprefixed name.
        /// </summary>
        public override string[] GetInitialUnionViewSql(TableSchema baseTable, string tableNamePrefix, ITable[] subTables, TableExistOperationType opType)
        {
            if (baseTable == null)
            {
                throw new ArgumentNullException("baseTable");
            }

            ITableField[] viewFields = baseTable.Columns;
            StringBuilder fieldNames = new StringBuilder();
            bool hasCommon = false;
            if (baseTable == null || viewFields == null || subTables == null)
            {
                throw new System.Exception(" Arguments view ,viewFields or subTables is null.");
            }

            // The column list is comma-joined and formatted once, then reused in every select so
            // that all union arms line up.
            foreach (ITableField field in viewFields)
            {
                if (hasCommon)
                {
                    fieldNames.Append(",");
                }
                fieldNames.Append(GetFormatName(field.ColumnName));
                hasCommon = true;
            }
            hasCommon = false;
            var result = new StringBuilder();
            result.Append($"create view ");
            result.AppendFormat(" {0} as  ", baseTable.Table.Name);
            foreach (var subTable in subTables)
            {
                if (hasCommon)
                {
                    // "union" rather than "union all", so rows repeated across sub-tables appear
                    // once in the view. For two sub-tables the text reads "select a,b from pT1
                    // union select a,b from pT2 ;".
                    result.Append(" union ");
                }
                result.AppendFormat("select {0} from {1} ", fieldNames.ToString(), tableNamePrefix + subTable.Name);
                hasCommon = true;
            }
            result.Append(";");

            // The drop guard checks xtype 'V', so it removes only a view of that name.
            if (opType == TableExistOperationType.Drop)
            {
                string sql_drop = $"if exists (select * from sysobjects where id = object_id('{baseTable.Table.Name}') and xtype='V') begin drop VIEW {baseTable.Table.Name}; end ";

                string[] sqls = new string[]
                {
                    sql_drop,
                    result.ToString(),
                };
                return sqls;
            }
            else
            {
                string[] sqls = new string[]
                {
                    result.ToString()
                };
                return sqls;
            }

        }


        /// <summary>
        /// Builds a view over the left model, aliased A, joined to one table per distinct
        /// foreign-key or extend source. Each view field selects from the alias of its join, and
        /// fields that are not view fields select from A.
        /// </summary>
        public override string[] GetInitialJoinViewSql(TableSchema tableSchema, string tableNamePrefix, TableExistOperationType opType)
        {

            if (tableSchema == null)
            {
                throw new ArgumentNullException("tableSchema");
            }
            ITableField[] viewFields = tableSchema.Columns;
            StringBuilder fields = new StringBuilder("");
            StringBuilder joins = new StringBuilder();
            IJoinView joinView = tableSchema.Table as IJoinView;


            string joinTableName = tableNamePrefix + tableSchema.Table.Name;

            // The left model is resolved from the join view's LeftModel. Every join condition
            // compares one of its columns.
            IMyType leftModel = MyType.GetType(joinView.LeftModel, false);
            string leftTableName = tableNamePrefix + leftModel.GetTableName();
            // 65 is the code of 'A', the left table's alias. Each new join increments it first, so
            // the first join is B and the next is C.
            int ascCode = 65;
            // Remembers the alias code given to each join key. Later fields on the same key reuse
            // that join instead of adding another.
            Dictionary<string, int> joinModels = new Dictionary<string, int>();

            foreach (ITableField _viewField in viewFields)
            {
                if (_viewField is IViewField viewField)
                {
                    string showField = "";
                    char tableASCii = (char)ascCode;
                    PropertyInfo joinkeyProperty = leftModel.GetProperty(viewField.OnField, true);

                    // A field whose OnField does not name a property of the left model is left out
                    // of the view.
                    if (joinkeyProperty == null)
                    {
                        continue;
                    }
                    // Merge and Text follow the ForeignerKeyAttribute on the left property to the
                    // referenced model. Fields without that attribute are skipped.
                    if (viewField.FieldMode == FieldMode.Merge || viewField.FieldMode == FieldMode.Text)
                    {
                        ForeignerKeyAttribute keyAttr = joinkeyProperty.GetCustomAttribute<ForeignerKeyAttribute>();
                        if (keyAttr == null)
                        {
                            continue;
                        }
                        IMyType joinKeyTypedModel = MyType.GetType(keyAttr.ModelType, false);

                        // Merge and Text joins are keyed by OnField alone, so two fields over the
                        // same foreign key share one join alias.
                        if (!joinModels.ContainsKey(viewField.OnField))
                        {
                            string joinToTableName = tableNamePrefix + joinKeyTypedModel.GetTableName();
                            string joinKeyField = GetFormatName(joinKeyTypedModel.GetTableField(keyAttr.KeyColumn).ColumnName);
                            string joinKeyFromField = GetFormatName(leftModel.GetTableField(viewField.OnField).ColumnName);
                            ascCode++;
                            joinModels.Add(viewField.OnField, ascCode);
                            // operSymbol starts as "=", and only OperatorType.Like changes it, to
                            // "like".
                            string operSymbol = "=";
                            switch (viewField.OperatorType)
                            {
                                case OperatorType.Equal:
                                case OperatorType.NotEqual:
                                    operSymbol = "=";
                                    break;
                                case OperatorType.Like:
                                    operSymbol = "like";
                                    break;
                            }

                            string joinTypeString = "left join";
                            switch (joinView.JoinType)
                            {
                                case JoinType.Left:
                                    joinTypeString = "left join";
                                    break;
                                case JoinType.Right:
                                    joinTypeString = "right join";
                                    break;
                                case JoinType.Inner:
                                    joinTypeString = "inner join";
                                    break;
                                case JoinType.Full:
                                    joinTypeString = "full join";
                                    break;
                            }
                            // For a first join to table pX on left column c and key k, this
                            // appends " left join pX as B on A.c = B.k" when JoinType is Left.
                            joins.Append($" {joinTypeString} {joinToTableName} as {((char)(ascCode))} on A.{joinKeyFromField} {operSymbol} {((char)(ascCode))}.{joinKeyField}");

                        }
                        // Text shows the column named by the attribute's TextColumnFormatString.
                        // Merge shows the field's FromField column.
                        if (viewField.FieldMode == FieldMode.Text)
                        {
                            showField = GetFormatName(joinKeyTypedModel.GetTableField(keyAttr.TextColumnFormatString).ColumnName);
                        }
                        if (viewField.FieldMode == FieldMode.Merge)
                        {
                            showField = GetFormatName(joinKeyTypedModel.GetTableField(viewField.FromField).ColumnName);
                        }
                        // Taken from the dictionary rather than the fresh counter, so fields that
                        // reuse a join point at the alias first given to it.
                        tableASCii = (char)joinModels[viewField.OnField];

                    }
                    else if (viewField.FieldMode == FieldMode.Extend)
                    {
                        // Extend joins are keyed by the source model's GUID plus OnField. The same
                        // model joined on two different left columns therefore gets two aliases.
                        string FromModelTableName = viewField.FromModel.GUID.ToString() + viewField.OnField;
                        IMyType fromModel = MyType.GetType(viewField.FromModel, false);

                        // The join condition compares the left OnField column with the source
                        // model's FromFkField column.
                        if (!joinModels.ContainsKey(FromModelTableName))
                        {
                            ascCode++;
                            joinModels.Add(FromModelTableName, ascCode);
                            string joinToTableName = tableNamePrefix + fromModel.GetTableName();
                            string joinToModelkeyField = GetFormatName(fromModel.GetTableField(viewField.FromFkField).ColumnName);
                            string joinBaseModelkeyField = GetFormatName(leftModel.GetTableField(viewField.OnField).ColumnName);

                            string operSymbol = "=";
                            switch (viewField.OperatorType)
                            {
                                case OperatorType.Equal:
                                case OperatorType.NotEqual:
                                    operSymbol = "=";
                                    break;
                                case OperatorType.Like:
                                    operSymbol = "like";
                                    break;
                            }

                            string joinTypeString = "left join";
                            switch (joinView.JoinType)
                            {
                                case JoinType.Left:
                                    joinTypeString = "left join";
                                    break;
                                case JoinType.Right:
                                    joinTypeString = "right join";
                                    break;
                                case JoinType.Inner:
                                    joinTypeString = "inner join";
                                    break;
                                case JoinType.Full:
                                    joinTypeString = "full join";
                                    break;
                                default:
                                    joinTypeString = "left join";
                                    break;
                            }
                            joins.Append($" {joinTypeString} {joinToTableName} as {((char)(ascCode))} on A.{joinBaseModelkeyField} {operSymbol} {((char)(ascCode))}.{joinToModelkeyField}");
                        }
                        showField = GetFormatName(fromModel.GetTableField(viewField.FromField).ColumnName);
                        tableASCii = (char)joinModels[FromModelTableName];
                    }
                    // Each view field is aliased to its model column name, for example "B.[Name]
                    // as 'CustomerName'".
                    fields.Append($"{tableASCii}.{showField} as '{viewField.ColumnName}'");
                    fields.Append(",");

                }
                else
                {
                    fields.Append("A." + GetFormatName(_viewField.ColumnName));
                    fields.Append(",");
                }
            }


            var result = new StringBuilder();
            result.Append($"create view ");
            result.AppendFormat(" {0} as  ", joinTableName);
            // TrimEnd removes the comma left after the last field. The joins string follows the
            // left table's "as A" alias.
            result.AppendFormat("select {0} from {1} as A {2}", fields.ToString().TrimEnd(','), leftTableName, joins.ToString());
            result.Append(";");
            // The drop guard uses the prefixed view name that the create uses.
            if (opType == TableExistOperationType.Drop)
            {
                string sql_drop = $"if exists (select * from sysobjects where id = object_id('{joinTableName}') and xtype='V') begin drop VIEW {joinTableName}; end ";
                string[] sqls = new string[]
                {
                    sql_drop,
                    result.ToString()
                };
                return sqls;
            }
            else
            {
                string[] sqls = new string[]
                {
                    result.ToString()
                };
                return sqls;
            }
        }

        /// <summary>
        /// Lists user tables from sysobjects with NAME, ALIAS, IS_VIEW (0) and KEY ('') columns
        /// followed by every sysobjects column. With names given, only rows matching any name
        /// pattern are kept; with none, all user tables are returned.
        /// </summary>
        public override DataTable GetTables(params string[] tableNameList)
        {

            var sbwhere = new StringBuilder();
            var parameters = new List<DbParameter>();
            // Each name becomes its own parameter (@tableName0, @tableName1 ...) used in a LIKE
            // test, so the names may carry LIKE wildcards. A null name becomes an empty string.
            if (tableNameList != null && tableNameList.Length > 0)
            {
                foreach (var table in tableNameList)
                {
                    var parameterName = "@tableName" + parameters.Count;
                    sbwhere.Append(" "+TableNameMember + " like " + parameterName + " or ");
                    parameters.Add(new SqlParameter(parameterName, table ?? string.Empty));
                }
                // Closes the trailing "or" with a false term. Two names yield " NAME like
                // @tableName0 or  NAME like @tableName1 or 1<>1".
                sbwhere.Append("1<>1");
            }

            // Keeps only xtype 'U' rows and excludes dtproperties. An empty filter is replaced by
            // " 1=1 " so the parenthesised clause always holds a condition.
            var sql = string.Format("select a.name as 'NAME',a.{0} as 'ALIAS',  0 as 'IS_VIEW','' as 'KEY' ,a.*  from sysobjects a where xtype= 'U' and {0} not like 'dtproperties' and ({1})",
                TableNameMember, sbwhere.Length > 0 ? sbwhere.ToString() : " 1=1 ");

            return GetDataTable(null, sql, CommandType.Text, parameters.ToArray());
        }

        public override DataTable GetTableColumns(string tableName)
        {
            // object_id returns NULL for an unknown name, so the query then returns no rows. ALIAS
            // is the column name and INDEX is its colid.
            var sql = "select a.name as 'ALIAS', a.colid as 'INDEX', a.* from syscolumns a  where [id] = object_id(@tableName)";
            return GetDataTable(null, sql, CommandType.Text, new SqlParameter("@tableName", tableName ?? string.Empty));
        }

        public override bool CheckTableField(ITableField modelTableField, ITableField dbTableField)
        {
            // When the database string column is shorter, the model length is lowered to match and
            // false is returned. For example, db 20 against model 50 sets model 50 to 20.
            if (modelTableField.DataType == BaseDataType.String && dbTableField.Length < modelTableField.Length)
            {
                modelTableField.Length = dbTableField.Length;
                return false;
            }
            // The database length is multiplied by 8 before comparing. A db length of 4 gives 32,
            // so false comes back only when the model length exceeds 32, and the model length is
            // then set to 4.
            if (modelTableField.DataType == BaseDataType.Int && dbTableField.Length * 8 < modelTableField.Length)
            {
                modelTableField.Length = dbTableField.Length;
                return false;
            }
            if (modelTableField.DataType == BaseDataType.Numeric)
            {
                // A numeric mismatch in precision or scale returns false without changing the
                // model field.
                if (dbTableField.Length != modelTableField.Length || dbTableField.Scale != modelTableField.Scale)
                {
                    return false;
                }
            }
            if (modelTableField.DataType == BaseDataType.DateTime)
            {
                int dbFsp = dbTableField.PrecisionMS;
                int fsp = modelTableField.PrecisionMS;

                return true;
            }

            return true;
        }

        public override System.Data.SqlDbType ConvertToSqlDbType(object type)
        {
            // Casts the code to XType, drops the leading "X" and lowercases the rest. 0x38 gives
            // Xint, then "int", then SqlDbType.Int.
            MsSqlServerService.XType xtype = (MsSqlServerService.XType)Convert.ToInt32(type);
            string typeName = xtype.ToString().Substring(1).ToLower();
            if (typeName == "numeric")
                typeName = "decimal";
            // Parsing ignores case, so "smalldatetime" parses to SmallDateTime. A name with no
            // SqlDbType match makes Enum.Parse throw.
            return (System.Data.SqlDbType)Enum.Parse(typeof(System.Data.SqlDbType), typeName, true);
        }

        public override DbParameter CreateParameter()
        {
            return new SqlParameter();
        }

        public override string GetVersionNO()
        {
            return "1.0";
        }
        public override string GetDriverVersion()
        {
            throw new NotImplementedException();
        }
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }

        public override int ExecuteAt(string key, Job.ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct, params string[] commandTextList)
        {
            throw new NotImplementedException("数据库定时器功能暂未实现");
        }
        public override int DropTimer(string key)
        {
            throw new NotImplementedException();
        }
        public override int SetTimerEnable(string key, bool enable)
        {
            throw new NotImplementedException();
        }
        public override string FormatDate(DateTime dateTime)
        {
            // Millisecond precision with a 24-hour clock. 5 March of a year at 14:07:09.042 gives
            // "yyyy-03-05 14:07:09.042" with the four-digit year in place of yyyy.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }

}
