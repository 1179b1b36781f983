/*
 * Adapts the shared database service to SQLite through System.Data.SQLite. It builds connection
 * strings for either a database file or a private shared-cache in-memory database. It maps model
 * data types to SQLite column types and back to SqlDbType. It also generates DDL text for tables,
 * union views and join views from a TableSchema. The file constructors require the file to exist
 * already, so CreateFile has to run first for a new database, while the memory constructor opens
 * one connection and holds it for the service's lifetime. The DDL methods only return SQL text;
 * the two view methods first call GetDbTableSchemas to decide whether to return anything at all.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Reflection;
using System.IO;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// Supplies the SQLite-specific parts of the service: connections, adapters, parameters, type
    /// mapping and DDL text.
    /// </summary>
    public class SqliteService : DatabaseService
    {
        /// <summary>
        /// The four capability members return fixed values for every instance, whether the service
        /// is backed by a file or by memory.
        /// </summary>
        public override SelectSqlLimitType SelectSqlLimit
        {
            get
            {
                return SelectSqlLimitType.LimitOffset;
            }
        }

        public override DeleteSqlLimitType DeleteSqlLimit
        {
            get
            {
                return DeleteSqlLimitType.Limit;
            }
        }

        public override string LimitVersion
        {
            get
            {
                return "1.0";
            }
        }

        public override bool IsTimeStamp
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Holds either the database file given to a constructor or the marker ":memory:", which
        /// GetConnectionString and GetHost test for.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Only the obsolete constructor sets this; when it is non-empty, GetConnectionString
        /// appends it to every file connection string.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Stores the password before checking the file, then throws System.Exception if the file
        /// is absent; it never creates the file.
        /// </summary>
        [Obsolete("【暂不支持】加密功能，需要付费2000美刀购买System.Data.SQLite.SEE.License文件。")]
        public SqliteService(string filePath, string pwd, ILogService logService, OperationType operationType= OperationType.CommitAndError) : base(logService, operationType)
        {
            DBType = DatabaseType.Sqlite;
            FilePath = filePath;
            Password = pwd;
            bool fileMissing = !File.Exists(FilePath);
            if (fileMissing)
            {
                throw new System.Exception("File is not exist.");
            }
        }

        /// <summary>
        /// Opens no connection: it only records the path and throws System.Exception when no file
        /// exists there, so a new database needs CreateFile first.
        /// </summary>
        public SqliteService(string filePath, ILogService logService, OperationType operationType = OperationType.CommitAndError)
            : base(logService, operationType)
        {
            DBType = DatabaseType.Sqlite;
            FilePath = filePath;
            bool fileMissing = !File.Exists(FilePath);
            if (fileMissing)
            {
                throw new System.Exception("File is not exist.");
            }
        }

        /// <summary>
        /// Builds a private in-memory database. _memoryName is a field initializer, so it already
        /// holds its GUID when CreateConnection runs here, and the held connection and all later
        /// ones name the same database.
        /// </summary>
        public SqliteService(ILogService logService, OperationType operationType = OperationType.CommitAndError) : base(logService, operationType)
        {
            DBType = DatabaseType.Sqlite;
            FilePath = ":memory:";
            // each call opens and disposes its own connection: this one stays open, so the in-memory database lives as long as the service
            _memoryConnection = (SQLiteConnection)CreateConnection();
            _memoryConnection.Open();
        }

        /// <summary>
        /// A fresh GUID in 32-hex-digit form for each instance, so two memory services name two
        /// different databases.
        /// </summary>
        private readonly string _memoryName = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Only the memory constructor assigns this; for file services it stays null.
        /// </summary>
        private SQLiteConnection _memoryConnection;

        /// <summary>
        /// Returns a new, unopened connection on each call, and the caller opens it. The connection
        /// string is rebuilt each time from FilePath and Password.
        /// </summary>
        public override IDbConnection CreateConnection()
        {
            return new SQLiteConnection
            {
                ConnectionString = GetConnectionString()
            };
        }

        public override IDbDataAdapter CreateDataAdapter()
        {
            return new SQLiteDataAdapter();
        }
        

        /// <summary>
        /// Example: FilePath app.db with password p gives "Data Source = app.db;password=p"; with
        /// no password the ";password=" part is left off.
        /// </summary>
        public override string GetConnectionString()
        {
            bool inMemory = FilePath == ":memory:";

            // The in-memory string names this service's shared-cache memory database, so all its
            // connections see the same data. A file path is concatenated as is, so a
            // path containing ';' would split the connection string.
            return inMemory
                ? "FullUri=file:" + _memoryName + "?mode=memory&cache=shared;Version=3; Cache Size = 30000;New=True;Pooling=False;Max Pool Size=100;LongNames = 0; Timeout = 1000; NoTXN = 0; SyncPragma = NORMAL; StepAPI = 0"
                : "Data Source = " + FilePath + (string.IsNullOrEmpty(Password) ? "" : ";password=" + Password);

        }

        /// <summary>
        /// Returns the raw path, or ":memory:" for an in-memory service, not the GUID-based
        /// shared-cache name.
        /// </summary>
        public override string GetHost()
        {
            return FilePath;
        }

        /// <summary>
        /// An empty or null password is ignored. The password is applied to the database through
        /// ChangePassword.
        /// </summary>
        public void SetPassword(string password)
        {
            bool noPassword = string.IsNullOrEmpty(password);
            if (!noPassword)
            {
                ChangePassword(password);
            }
        }

        /// <summary>
        /// Opens a fresh connection with the current connection string, which still carries any
        /// Password given to the constructor. The Password property keeps its old value after the
        /// change, so later connections keep sending it.
        /// </summary>
        public void ChangePassword(string password)
        {
            SQLiteConnection connection = (SQLiteConnection)CreateConnection();
            // A connection from CreateConnection starts closed, so this branch opens it; it is
            // closed again once the password has changed.
            bool wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                connection.Open();
            }
            connection.ChangePassword(password);
            bool isOpen = connection.State == ConnectionState.Open;
            if (isOpen)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Delegates to System.Data.SQLite, which writes an empty database file at fileName.
        /// </summary>
        public static void CreateFile(string fileName)
        {
            SQLiteConnection.CreateFile(fileName);
        }

        /// <summary>
        /// Creates the file, opens a service on it with pwd, and applies pwd through SetPassword;
        /// the service itself is not returned.
        /// </summary>
        [Obsolete("【暂不支持】加密功能，需要付费2000美刀购买System.Data.SQLite.SEE.License文件。")]
        public static void CreateFile(string fileName, string pwd, ILogService logService, OperationType operationType= OperationType.CommitAndError)
        {
            CreateFile(fileName);
            SqliteService service = new SqliteService(fileName, pwd, logService, operationType);
            if (!string.IsNullOrEmpty(pwd))
            {
                service.SetPassword(pwd);
            }
        }

        /// <summary>
        /// Any BaseDataType not listed falls through to varchar, so GetInitialTableSql then treats
        /// that column as a string and requires a StringTypeAttribute on it.
        /// </summary>
        public override string ConvertToDbTypeName(BaseDataType dataType)
        {
            string sType;
            switch (dataType)
            {
                case BaseDataType.Char:
                    sType = "char";
                    break;

                case BaseDataType.DateTime:
                    sType = "timestamp";
                    break;

                case BaseDataType.Int:
                    sType = "int";
                    break;

                case BaseDataType.Numeric:
                    sType = "numeric";
                    break;

                case BaseDataType.String:
                    sType = "varchar";
                    break;

                case BaseDataType.Text:
                    sType = "text";
                    break;

                default:
                    sType = "varchar";
                    break;
            }
            return sType;
        }

        /// <summary>
        /// Builds a single CREATE TABLE statement, preceded by DROP TABLE when the mode is
        /// Drop. The table name is prefix + schema name + suffix, for example "t_" +
        /// "User" + "_bak" gives [t_User_bak].
        /// </summary>
        public override string[] GetInitialTableSql(TableSchema tableSchema, string tableNamePrefix, string tableNameSuffix, TableExistOperationType drop, DbObjectType type = DbObjectType.Table)
        {
            // Checks run in this order: a null schema, then an empty table name, then an empty
            // column array. Each one throws System.Exception before any SQL is built.
            bool schemaMissing = tableSchema == null;
            if (schemaMissing)
            {
                throw new System.Exception("This tableSchema is null.");
            }
            bool nameMissing = tableSchema.Table.Name == "";
            if (nameMissing)
            {
                throw new System.Exception("This tableSchema's 'TableName' is null.");
            }
            bool noColumns = tableSchema.Columns.Length == 0;
            if (noColumns)
            {
                throw new System.Exception("This tableSchema has no data column.");
            }
            StringBuilder sql = new StringBuilder();
            // True once a column has been written, so the separator is emitted before every column
            // except the first.
            bool separatorNeeded = false;

            string tableNameTrimPrefix = tableNamePrefix + tableSchema.Table.Name + tableNameSuffix;
            // onUpdate collects one trigger statement per ON UPDATE timestamp column. Each piece
            // begins with a semicolon, so it can follow the table's closing parenthesis directly.
            string now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", onUpdate = "";
            //处理语句
            if (drop == TableExistOperationType.Drop)
            {
                sql.Append($"drop table if exists [{tableNameTrimPrefix}];\r\n");
            }

            sql.Append($"create table ");

            // Outside Drop mode the statement uses if not exists, so running it against an
            // existing table leaves that table and its columns unchanged. Drop mode instead begins
            // with, for example, "drop table if exists [t_User];".
            if (drop != TableExistOperationType.Drop)
            {
                sql.Append($" if not exists ");
            }

            sql.Append($"[{tableNameTrimPrefix}]");

            sql.Append(" ( ");

            // Columns are written in schema order.
            foreach (ITableField currentTc in tableSchema.Columns)
            {
                // Redundant fields are never written as table columns.
                bool notRedundant = !currentTc.IsRedundance;
                if (notRedundant)
                {
                    // Example: columns Id, Name and a redundant Note give Id, then the comma
                    // separator, then Name; Note adds nothing, not even a separator.
                    if (separatorNeeded)
                    {
                        sql.Append(" , \r\n");
                        separatorNeeded = false;
                    }
                    sql.Append(GetFormatName(currentTc.ColumnName));
                    sql.Append(" ");
                    // Every exception in type rendering, including a missing type attribute, is
                    // printed to the console and thrown on to the caller: no table is made without
                    // the column's type.
                    try
                    {
                        // The returned name picks the branch below. int, numeric, timestamp, char
                        // and text each read their own attribute, and every other name, including
                        // varchar, falls to the innermost string branch.
                        string dataType = ConvertToDbTypeName(currentTc.DataType);
                        if (dataType != null)
                        {
                            if (!(dataType == "int"))
                            {
                                if (!(dataType == "numeric"))
                                {
                                    if (!(dataType == "timestamp"))
                                    {
                                        if (!(dataType == "char"))
                                        {
                                            if (!(dataType == "text"))
                                            {
                                                StringTypeAttribute stringTypeAttribute = currentTc.GetDataTypeAttribute<StringTypeAttribute>();
                                                bool attributeMissing = stringTypeAttribute == null;
                                                if (attributeMissing)
                                                {
                                                    throw new System.Exception(currentTc.ColumnName + "未设置StringTypeAttribute。");
                                                }
                                                // A StringTypeAttribute with Length 50 and
                                                // DefaultValue "x" yields "varchar(50)
                                                // DEFAULT('x')". The default is wrapped in single
                                                // quotes exactly as given.
                                                sql.Append("varchar(");
                                                sql.Append(stringTypeAttribute.Length);
                                                sql.Append(") ");
                                                bool hasDefault = stringTypeAttribute.DefaultValue != null;
                                                if (hasDefault)
                                                {
                                                    sql.Append(" DEFAULT('" + stringTypeAttribute.DefaultValue + "')");
                                                }
                                            }
                                            else
                                            {
                                                TextTypeAttribute textTypeAttribute = currentTc.GetDataTypeAttribute<TextTypeAttribute>();
                                                bool attributeMissing = textTypeAttribute == null;
                                                if (attributeMissing)
                                                {
                                                    throw new System.Exception(currentTc.ColumnName + "未设置TextTypeAttribute。");
                                                }
                                                // Same shape as varchar: Length 200 gives "text(200)
                                                // ".
                                                sql.Append("text(");
                                                sql.Append(textTypeAttribute.Length);
                                                sql.Append(") ");
                                                bool hasDefault = textTypeAttribute.DefaultValue != null;
                                                if (hasDefault)
                                                {
                                                    sql.Append(" DEFAULT('" + textTypeAttribute.DefaultValue + "')");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            CharTypeAttribute charTypeAttribute = currentTc.GetDataTypeAttribute<CharTypeAttribute>();
                                            bool attributeMissing = charTypeAttribute == null;
                                            if (attributeMissing)
                                            {
                                                throw new System.Exception(currentTc.ColumnName + "未设置CharTypeAttribute。");
                                            }
                                            // char takes no length from its attribute, only the
                                            // optional default.
                                            sql.Append("char");
                                            bool hasDefault = charTypeAttribute.DefaultValue != null;
                                            if (hasDefault)
                                            {
                                                sql.Append(" DEFAULT('" + charTypeAttribute.DefaultValue + "')");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Timestamp columns need no attribute. Their CURRENT_TIMESTAMP defaults are the local
                                        // time, as MariaDB's; its ON UPDATE is a trigger after the table.
                                        sql.Append("timestamp ");
                                        // The attribute is optional here. With none, timeDefault
                                        // is null and neither pattern matches, so the column gets
                                        // no default and no trigger.
                                        object timeDefault = currentTc.GetDataTypeAttribute<DateTimeTypeAttribute>()?.DefaultValue;
                                        if (timeDefault is DateTimeDefaultValueTypes.CurrentTimeSpan or DateTimeDefaultValueTypes.CurrentTimeSpanOnUpdate)
                                            sql.Append($" DEFAULT ({now})");
                                        // The trigger fires after each row update that leaves this
                                        // column's value as it was (IS also matches two nulls),
                                        // and it stamps the column with the current time. An
                                        // update that writes a different value keeps that value.
                                        // For table t_User and column Updated, the trigger is
                                        // named [t_User_Updated_on_update].
                                        if (timeDefault is DateTimeDefaultValueTypes.CurrentTimeSpanOnUpdate)
                                            onUpdate += $";\r\ncreate trigger if not exists [{tableNameTrimPrefix}_{currentTc.ColumnName}_on_update] after update on [{tableNameTrimPrefix}] for each row when NEW.{GetFormatName(currentTc.ColumnName)} IS OLD.{GetFormatName(currentTc.ColumnName)} begin update [{tableNameTrimPrefix}] set {GetFormatName(currentTc.ColumnName)} = {now} where rowid = NEW.rowid; end";
                                    }
                                }
                                else
                                {
                                    NumericTypeAttribute numberTypeAttribute = currentTc.GetDataTypeAttribute<NumericTypeAttribute>();
                                    bool attributeMissing = numberTypeAttribute == null;
                                    if (attributeMissing)
                                    {
                                        throw new System.Exception(currentTc.ColumnName + "未设置NumericTypeAttribute。");
                                    }
                                    // Length is the precision and Scale the digits after the
                                    // point: Length 10 with Scale 2 gives "numeric(10,2) ".
                                    sql.Append("numeric(");
                                    sql.Append(numberTypeAttribute.Length);
                                    sql.Append(",");
                                    sql.Append(numberTypeAttribute.Scale);
                                    sql.Append(") ");
                                    bool hasDefault = numberTypeAttribute.DefaultValue != null;
                                    if (hasDefault)
                                    {
                                        sql.Append(" DEFAULT('" + numberTypeAttribute.DefaultValue + "')");
                                    }
                                }
                            }
                            else
                            {
                                IntegerTypeAttribute intTypeAttribute = currentTc.GetDataTypeAttribute<IntegerTypeAttribute>();
                                bool attributeMissing = intTypeAttribute == null;
                                if (attributeMissing)
                                {
                                    throw new System.Exception(currentTc.ColumnName + "未设置IntegerTypeAttribute。");
                                }
                                // an identity column is "integer" with no default: as the PRIMARY KEY below it is SQLite's auto-numbered rowid
                                sql.Append(intTypeAttribute.Identity ? "integer " : "int ");
                                // Identity columns skip the default even when one is set. Other
                                // int columns get it quoted, so DefaultValue 0 gives DEFAULT('0').
                                bool hasDefault = !intTypeAttribute.Identity && intTypeAttribute.DefaultValue != null;
                                if (hasDefault)
                                {
                                    sql.Append(" DEFAULT('" + intTypeAttribute.DefaultValue + "')");
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("获取创建表SQL异常:" + e.ToString());
                        throw;
                    }
                    // The IdField becomes the primary key. KeyField is used only when the schema
                    // has no IdField, so for any column at most one of these two checks adds
                    // PRIMARY KEY.
                    bool isIdField = tableSchema.IdField == currentTc;
                    if (isIdField)
                    {
                        sql.Append(" PRIMARY KEY ");
                    }
                    bool isKeyField = tableSchema.IdField == null && tableSchema.KeyField == currentTc;
                    if (isKeyField)
                    {
                        sql.Append(" PRIMARY KEY ");
                    }
                    bool unique = currentTc.Unique;
                    if (unique)
                    {
                        sql.Append(" UNIQUE ");
                    }
                    bool notNull = currentTc.NotNull;
                    if (notNull)
                    {
                        sql.Append(" NOT NULL ");
                    }
                    separatorNeeded = true;
                }
            }
            // Closes the column list and appends the triggers. The whole script, for example a
            // drop, the create and two triggers separated by semicolons, is returned as one array
            // element.
            sql.Append(")" + onUpdate);
            return new string[] { sql.ToString() };
        }

        /// <summary>
        /// Builds a view that stacks the rows of every sub-table under the base table's
        /// non-redundant columns. For example, prefix t_, base Order and sub-tables OrderA and
        /// OrderB give "create view t_Order as  select Id,Total from t_OrderA  union select
        /// Id,Total from t_OrderB ;", with each column passed through GetFormatName. UNION also
        /// drops rows repeated across sub-tables.
        /// </summary>
        public override string[] GetInitialUnionViewSql(TableSchema baseTable, string tableNamePrefix, ITable[] subTables, TableExistOperationType opType)
        {
            bool baseTableMissing = baseTable == null;
            if (baseTableMissing)
            {
                throw new ArgumentNullException("baseTable");
            }
            // When the view already exists and the mode is Return, no SQL is returned and the
            // existing view is left as it is.
            TableSchema[] dbTableSchemas = GetDbTableSchemas(baseTable.Table.Name);
            bool keepExisting = dbTableSchemas.Length != 0 && opType == TableExistOperationType.Return;
            string[] result;
            if (keepExisting)
            {
                result = new string[0];
            }
            else
            {
                ITableField[] viewFields = baseTable.Columns;
                StringBuilder sbSelect = new StringBuilder();
                bool separatorNeeded = false;
                bool argumentMissing = baseTable == null || viewFields == null || subTables == null;
                if (argumentMissing)
                {
                    throw new System.Exception(" Arguments view ,viewFields or subTables is null.");
                }
                // Every sub-table select reuses this one column list, so each sub-table has to
                // have all of these columns.
                foreach (ITableField f in viewFields)
                {
                    bool redundant = f.IsRedundance;
                    if (!redundant)
                    {
                        if (separatorNeeded)
                        {
                            sbSelect.Append(",");
                        }
                        sbSelect.Append(GetFormatName(f.ColumnName));
                        separatorNeeded = true;
                    }
                }
                separatorNeeded = false;
                StringBuilder sql = new StringBuilder();
                bool replaceView = opType == TableExistOperationType.Drop || opType == TableExistOperationType.AlterAndDropColumn || opType == TableExistOperationType.Alter;
                if (replaceView)
                {
                    // Drop, AlterAndDropColumn and Alter all replace the view. The view name
                    // takes the prefix but no suffix.
                    sql.AppendFormat("drop VIEW if EXISTS  {0}; ", tableNamePrefix + baseTable.Table.Name);
                }
                sql.AppendFormat("create view {0} as  ", tableNamePrefix + baseTable.Table.Name);
                foreach (ITable st in subTables)
                {
                    if (separatorNeeded)
                    {
                        sql.Append(" union ");
                    }

                    sql.AppendFormat("select {0} from {1} ", sbSelect.ToString(),tableNamePrefix + st.Name);
                    separatorNeeded = true;
                }
                sql.Append(";");
                result = new string[] { sql.ToString() };
            }
            return result;
        }

        /// <summary>
        /// Builds a view over the left model's table, aliased A, with one join for each distinct
        /// relation. Plain fields are selected from A, and view fields are selected from their
        /// join's alias under their own column name.
        /// </summary>
        public override string[] GetInitialJoinViewSql(TableSchema tableSchema, string tableNamePrefix, TableExistOperationType opType)
        {
            bool schemaMissing = tableSchema == null;
            if (schemaMissing)
            {
                throw new ArgumentNullException("tableSchema");
            }
            TableSchema[] dbTableSchemas = GetDbTableSchemas(tableSchema.Table.Name);
            // When the view already exists and the mode is Return, no SQL is returned.
            bool keepExisting = dbTableSchemas.Length != 0 && opType == TableExistOperationType.Return;
            string[] result;
            if (keepExisting)
            {
                result = new string[0];
            }
            else
            {
                ITableField[] viewFields = tableSchema.Columns;
                StringBuilder sbSelect = new StringBuilder("");
                StringBuilder sbJoin = new StringBuilder();
                IJoinView joinView = tableSchema.Table as IJoinView;
                string viewName = tableNamePrefix + tableSchema.Table.Name;
                // LeftModel gives the model whose table is the view's base; joinView is the
                // schema's table seen as an IJoinView.
                IMyType leftType = MyType.GetType(joinView.LeftModel, false);
                string leftTableName = tableNamePrefix + leftType.GetTableName();
                // 65 is 'A', the left table's alias. Each new join increments the code before
                // using it, so the first join is B, the next C, and so on.
                int aliasCode = 65;
                // Maps a relation key to its alias code, so repeated relations reuse one join.
                // Text and Merge fields are keyed by OnField; Extend fields by model GUID plus
                // OnField.
                Dictionary<string, int> aliasCodes = new Dictionary<string, int>();
                foreach (ITableField f in viewFields)
                {
                    bool isRedundance = f.IsRedundance;
                    if (!isRedundance)
                    {
                        bool isViewField = f is IViewField;
                        if (isViewField)
                        {
                            IViewField viewField = (IViewField)f;
                            string selectName = "";
                            char tableAlias = (char)aliasCode;
                            PropertyInfo onProperty = leftType.GetProperty(viewField.OnField, true);
                            bool onPropertyMissing = onProperty == null;
                            // A view field whose OnField is not a property of the left model adds
                            // nothing to the select list.
                            if (!onPropertyMissing)
                            {
                                FieldMode fieldMode = viewField.FieldMode;
                                // This branch covers the Text and Merge modes and any lower mode
                                // value. These modes join through the ForeignerKeyAttribute on the
                                // left model's property.
                                if (fieldMode <= FieldMode.Merge)
                                {
                                    ForeignerKeyAttribute fkAttribute = Attribute.GetCustomAttribute(onProperty, typeof(ForeignerKeyAttribute)) as ForeignerKeyAttribute;
                                    bool attributeMissing = fkAttribute == null;
                                    if (attributeMissing)
                                    {
                                        throw new System.Exception("字段" + viewField.OnField + "未设置ForeignerKeyAttribute特性");
                                    }
                                    IMyType fkType = MyType.GetType(fkAttribute.ModelType, false);
                                    // Example: a Text field and a Merge field both on CustomerId
                                    // make a single join such as "left join t_Customer as B on
                                    // A.CustomerId = B.Id", and both of them select from B.
                                    bool newJoin = !aliasCodes.ContainsKey(viewField.OnField);
                                    if (newJoin)
                                    {
                                        string refTableName = tableNamePrefix + fkType.GetTableName();
                                        // KeyColumn on the referenced model is the join target and
                                        // OnField on the left model is the source; both are
                                        // rendered through GetFormatName.
                                        string fkKeyField = GetFormatName(fkType.GetTableField(fkAttribute.KeyColumn).ColumnName);
                                        string onField = GetFormatName(leftType.GetTableField(viewField.OnField).ColumnName);
                                        aliasCode++;
                                        aliasCodes.Add(viewField.OnField, aliasCode);
                                        string onOpName = "=";
                                        // Like compares with like; every other operator gives =.
                                        switch (viewField.OperatorType)
                                        {
                                            case OperatorType.LessThan:
                                            case OperatorType.GreaterThan:
                                                onOpName = "=";
                                                break;
                                            case OperatorType.Like:
                                                onOpName = "like";
                                                break;
                                        }
                                        string joinName = "left join";
                                        // The view's single JoinType applies to every join; a
                                        // value not listed keeps left join.
                                        switch (joinView.JoinType)
                                        {
                                            case JoinType.Inner:
                                                joinName = "inner join";
                                                break;

                                            case JoinType.Full:
                                                joinName = "full join";
                                                break;
                                            case JoinType.Left:
                                                joinName = "left join";
                                                break;

                                            case JoinType.Right:
                                                joinName = "right join";
                                                break;
                                        }
                                        sbJoin.Append($" {joinName} {refTableName} as {((char)aliasCode)} on A.{onField} {onOpName} {((char)aliasCode)}.{fkKeyField}");
                                    }
                                    // In Text mode the column comes from the foreign key's
                                    // TextColumn. In Merge mode it comes from FromField, which
                                    // must exist on the referenced model.
                                    bool textMode = viewField.FieldMode == FieldMode.Text;
                                    if (textMode)
                                    {
                                        // TextColumnFormatString is looked up as a field name on
                                        // the referenced model, and that field's column is
                                        // selected.
                                        selectName = GetFormatName(fkType.GetTableField(fkAttribute.TextColumnFormatString).ColumnName);
                                    }
                                    bool mergeMode = viewField.FieldMode == FieldMode.Merge;
                                    if (mergeMode)
                                    {
                                        ITableField fkField = fkType.GetTableField(viewField.FromField);
                                        bool fromFieldMissing = fkField == null;
                                        if (fromFieldMissing)
                                        {
                                            throw new System.Exception($"字段{viewField.ColumnName}关联的扩展字段{viewField.FromField}不存在");
                                        }

                                        selectName = GetFormatName(fkField.ColumnName);
                                    }
                                    // The alias comes from the dictionary rather than from
                                    // aliasCode, so a reused join yields its original letter.
                                    tableAlias = (char)aliasCodes[viewField.OnField];
                                }
                                else
                                {
                                    // Extend mode joins a separate model. The model GUID is
                                    // combined with OnField in the key, so the same OnField can
                                    // join different models under different aliases.
                                    bool extendMode = fieldMode == FieldMode.Extend;
                                    if (extendMode)
                                    {
                                        // Unlike Text and Merge, the ON clause compares OnField
                                        // with FromFkField on the extend model instead of a
                                        // foreign-key attribute's KeyColumn.
                                        string joinKey = viewField.FromModel.GUID.ToString() + viewField.OnField;
                                        IMyType fromType = MyType.GetType(viewField.FromModel, false);
                                        bool newJoin = !aliasCodes.ContainsKey(joinKey);
                                        if (newJoin)
                                        {
                                            aliasCode++;
                                            aliasCodes.Add(joinKey, aliasCode);
                                            string refTableName = tableNamePrefix + fromType.GetTableName();
                                            string fkKeyField = GetFormatName(fromType.GetTableField(viewField.FromFkField).ColumnName);
                                            string onField = GetFormatName(leftType.GetTableField(viewField.OnField).ColumnName);
                                            string onOpName = "=";
                                            switch (viewField.OperatorType)
                                            {
                                                case OperatorType.LessThan:
                                                case OperatorType.GreaterThan:
                                                    onOpName = "=";
                                                    break;

                                                case OperatorType.Like:
                                                    onOpName = "like";
                                                    break;
                                            }
                                            string joinName = "left join";
                                            switch (joinView.JoinType)
                                            {
                                                case JoinType.Inner:
                                                    joinName = "inner join";
                                                    break;

                                                case JoinType.Full:
                                                    joinName = "full join";
                                                    break;

                                                case JoinType.Left:
                                                    joinName = "left join";
                                                    break;

                                                case JoinType.Right:
                                                    joinName = "right join";
                                                    break;
                                            }
                                            sbJoin.Append($" {joinName} {refTableName} as {((char)aliasCode)} on A.{onField} {onOpName} {((char)aliasCode)}.{fkKeyField}");
                                        }
                                        // The selected column is FromField on the extend model,
                                        // under the alias of the join for this model and OnField.
                                        selectName = GetFormatName(fromType.GetTableField(viewField.FromField).ColumnName);
                                        tableAlias = (char)aliasCodes[joinKey];
                                    }
                                }
                                // Every entry is followed by a comma, and TrimEnd removes the last
                                // one. The view column takes viewField.ColumnName in single
                                // quotes.
                                sbSelect.Append($"{tableAlias}.{selectName} as '{viewField.ColumnName}'");
                                sbSelect.Append(",");
                            }
                        }
                        else
                        {
                            // Fields that are not view fields come straight from the left table A
                            // under their own names.
                            sbSelect.Append("A." + GetFormatName(f.ColumnName));
                            sbSelect.Append(",");
                        }
                    }
                }
                StringBuilder sql = new StringBuilder();
                bool replaceView = opType == TableExistOperationType.Drop || opType == TableExistOperationType.AlterAndDropColumn || opType == TableExistOperationType.Alter;
                if (replaceView)
                {
                    sql.Append("drop view if exists " + viewName + ";\r\n");
                }
                sql.AppendFormat("create view {0} as  ", viewName);
                // Final shape: "create view V as  select A.x,B.y as 'Y' from t_Left as A  left
                // join ...;", preceded by drop view when replaceView holds.
                sql.AppendFormat("select {0} from {1} as A {2}", sbSelect.ToString().TrimEnd(','), leftTableName, sbJoin.ToString());
                sql.Append(";");
                result = new string[] { sql.ToString() };
            }

            return result;
        }

        /// <summary>
        /// Lists only sqlite_master entries of type table, never views; IS_VIEW is always 0 and KEY
        /// is always 'id'. A null or empty name list returns every table.
        /// </summary>
        public override DataTable GetTables(params string[] tableNameList)
        {
            string sql = "SELECT a.type,a.tbl_name as 'ALIAS', a.name as 'NAME',0 as 'IS_VIEW','id' as 'KEY'  ,a.sql   from sqlite_master a where a.`type` = 'table' ";
            string nameFilter = "";
            List<DbParameter> parameters = new List<DbParameter>();
            bool hasNames = tableNameList != null && tableNameList.Length != 0;
            if (hasNames)
            {
                // Each name becomes a LIKE parameter, so % and _ act as wildcards. The 1<>1 seed
                // lets every name join with or: ["User", "Log%"] adds " and (1<>1 or a.NAME like
                // @tableName0 or a.NAME like @tableName1)".
                nameFilter = "1<>1";
                int index = 0;
                foreach (string tableName in tableNameList)
                {
                    string parameterName = "@tableName" + index;
                    nameFilter = nameFilter + " or a.NAME like " + parameterName;
                    parameters.Add(new SQLiteParameter(parameterName, tableName));
                    index++;
                }
                sql = sql + " and (" + nameFilter + ")";
            }
            return GetDataTable(null, sql, CommandType.Text, parameters.ToArray());
        }

        /// <summary>
        /// Reads column metadata through the provider's Columns schema collection, with tableName
        /// as the third restriction value. It then renames eleven of the result's columns, for
        /// example COLUMN_NAME to NAME and ORDINAL_POSITION to INDEX.
        /// </summary>
        public override DataTable GetTableColumns(string tableName)
        {
            Dictionary<string, string> columns = new Dictionary<string, string>();
            columns.Add("COLUMN_NAME", "NAME");
            columns.Add("IS_NULLABLE", "ISNULLABLE");
            columns.Add("DATA_TYPE", "XTYPE");
            columns.Add("DESCRIPTION", "ALIAS");
            columns.Add("ORDINAL_POSITION", "INDEX");
            columns.Add("COLUMN_HASDEFAULT", "HASDEFAULT");
            columns.Add("COLUMN_DEFAULT", "DEFAULT");
            columns.Add("CHARACTER_MAXIMUM_LENGTH", "LENGTH");
            columns.Add("NUMERIC_PRECISION", "PREC");
            columns.Add("NUMERIC_SCALE", "SCALE");
            columns.Add("DATETIME_PRECISION", "PRECISION");
            // Opens its own connection from the same connection string, so a memory service still
            // reaches its shared-cache database here.
            SQLiteConnection conn = new SQLiteConnection(GetConnectionString());
            conn.Open();
            DataTable tbTemp = conn.GetSchema("Columns", new string[3]
            {
                null,
                null,
                tableName
            });
            conn.Close();
            foreach (string clmName in columns.Keys)
            {
                tbTemp.Columns[clmName].ColumnName = columns[clmName];
            }
            return tbTemp;
        }

        /// <summary>
        /// Lower-cases the type name, strips a medium prefix and then a long prefix, maps a few
        /// names that SqlDbType lacks, and parses the rest case-insensitively. Examples: mediumtext
        /// becomes Text, longblob becomes blob and then Image, double becomes Float, integer
        /// becomes Int. A name with no SqlDbType member makes Enum.Parse throw.
        /// </summary>
        public override SqlDbType ConvertToSqlDbType(object type)
        {
            string t = type.ToString().ToLower();
            bool isMedium = t.StartsWith("medium");
            if (isMedium)
            {
                t = t.Remove(0, 6);
            }
            bool isLong = t.StartsWith("long");
            if (isLong)
            {
                t = t.Remove(0, 4);
            }
            bool isBlob = t.Equals("blob");
            if (isBlob)
            {
                t = "image";
            }
            bool isDouble = t.Equals("double");
            if (isDouble)
            {
                t = "float";
            }
            bool isEnum = t.Equals("enum");
            if (isEnum)
            {
                t = "int";
            }
            bool isTinyText = t.Equals("tinytext");
            if (isTinyText)
            {
                t = "text";
            }
            // SQLite reports the rowid column as "integer" and numeric(p,s) as "numeric": SqlDbType calls them Int and Decimal
            if (t.Equals("integer"))
            {
                t = "int";
            }
            if (t.Equals("numeric"))
            {
                t = "decimal";
            }
            return (SqlDbType)Enum.Parse(typeof(SqlDbType), t, true);
        }

        /// <summary>
        /// Uses a 24-hour clock and six fractional-second digits, so a formatted value keeps
        /// microseconds.
        /// </summary>
        public override string FormatDate(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
        }

        public override DbParameter CreateParameter()
        {
            return new SQLiteParameter();
        }

        public override string GetVersionNO()
        {
            return "1.0";
        }

        public override string GetDriverVersion()
        {
            throw new NotImplementedException();
        }

        public override int ExecuteAt(string key, ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct, params string[] commandTextList)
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

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each call gives a separate database, because each instance names its memory database
        /// with a new GUID.
        /// </summary>
        public static SqliteService CreateMemorySqlite(ILogService logService, OperationType operationType = OperationType.CommitAndError)
        {
            return new SqliteService(logService, operationType);
        }
        
    }
}
