/*
 * Connects the ORM to MySQL. It holds the server, port, user, password and database name, turns
 * them into a MySql.Data connection string, and builds MySqlConnection objects that reset the
 * session sql_mode each time they open. It turns model table and view schemas into MySQL DDL
 * scripts: it compares the model with the existing table from GetDbTableSchemas to choose between
 * drop-and-create and column-by-column ALTER statements, then rebuilds indexes. Schema reads go to
 * information_schema with @dbName and @tableNameN parameters made by CreateTableParameters, so the
 * SQL text and that helper must keep the same parameter names. Scheduled work maps onto MySQL
 * EVENT objects named by the caller's key, with hyphens turned into underscores.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Torlador.Melbetro.DBServices
{
    using Exception = System.Exception;

    /// <summary>
    /// The connection settings must be filled before any method that opens a connection runs. The
    /// validating constructors do this, or the properties can be set after the logging-only
    /// constructor. GetConnectionString reads the fields at call time.
    /// </summary>
    public class MySqlService : DatabaseService
    {
        /// <summary>
        /// Fixed diagnostic statements for a MySQL server, kept as public text; each one ends in a
        /// semicolon and takes no parameters, so it can run as plain CommandType.Text.
        /// </summary>
        public const string SHOW_PROFILES = "show profiles;";
        public const string SHOW_MASTER_LOGS = "show master logs;";
        public const string SHOW_MASTER_STATUS = "show master status;";
        public const string SHOW_BINLOG_EVENTS = "show binlog events;";
        public const string SHOW_VARIABLES = "show variables;";
        public const string SHOW_STATUS_THREADS = "show status like 'Threads_running%';";
        public const string SHOW_PROCESSLIST = "show processlist;";
        public const string SHOW_PROCESSLIST_FULL = "show full processlist;";
        public const string SHOW_MAX_CONNECTIONS = "show variables like '%max_connections%';";
        public const string SHOW_CONNECT_STATUS = "show status like '%connect%';";
        public const string SHOW_ENGINE_INNODB_STATUS = "show engine innodb status;";
        public const string SELECT_INNODB_TRX = "select* from information_schema.innodb_trx;";

        /// <summary>
        /// Connection settings as plain strings, empty until a constructor or property sets them;
        /// GetConnectionString reads them on every call, so a change applies only to connections
        /// created afterwards.
        /// </summary>
        private string _server = "";
        private string _port = "";
        private string _user = "";
        private string _password = "";
        private string _dbName = "";

        /// <summary>
        /// 支持的数据库最低版本
        /// </summary>
        public override string LimitVersion { get { return "5.6.0"; } }
        /// <summary>
        /// Paging is written with LIMIT/OFFSET, and row-limited deletes with a LIMIT clause.
        /// </summary>
        public override SelectSqlLimitType SelectSqlLimit { get { return SelectSqlLimitType.LimitOffset; } }
        public override DeleteSqlLimitType DeleteSqlLimit { get { return DeleteSqlLimitType.Limit; } }
        /// <summary>
        /// True because ConvertToDbTypeName maps BaseDataType.DateTime to the MySQL timestamp type.
        /// </summary>
        public override bool IsTimeStamp { get { return true; } }
        /// <summary>
        /// Written into the connection string as Allow Zero Datetime=True or False, so it must be
        /// set before CreateConnection for new connections to use it.
        /// </summary>
        public bool AllowZeroDatetime { get; set; }

        /// <summary>
        /// The setters store the value as given, without the empty checks the full constructor
        /// applies; nothing is checked until the connection string is used.
        /// </summary>
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string DbName
        {
            get { return _dbName; }
            set { _dbName = value; }
        }

        #region 构造函数
        /// <summary>
        /// Sets only the database type; all five connection fields stay empty, so Server, Port,
        /// User, Password and DbName must be set before a connection is made.
        /// </summary>
        public MySqlService(ILogService logService = null, OperationType operationType= OperationType.CommitAndError) : base(logService, operationType)
        {
            DBType = DatabaseType.MySql;
        }

        /// <summary>
        /// Copies the settings out of the DBConfig and turns the numeric port into text; a null
        /// sqlConnection throws NullReferenceException when its Host is read, before any argument
        /// check runs.
        /// </summary>
        public MySqlService(DBConfig sqlConnection, ILogService logService = null, OperationType operationType= OperationType.CommitAndError,bool allowZeroDatetime = false)
            : this(sqlConnection.Host, sqlConnection.Port.ToString(), sqlConnection.DbName, sqlConnection.User, sqlConnection.Password, logService, operationType, allowZeroDatetime)
        {
        }

        /// <summary>
        /// Chains to the logging constructor first, so DBType is set before the arguments are
        /// checked; a failed check throws before any field is assigned.
        /// </summary>
        public MySqlService(string server, string port, string dbName, string user, string password, ILogService logService = null, OperationType operationType = OperationType.CommitAndError, bool allowZeroDatetime = false)
            : this(logService, operationType)
        {

            // Checks run in the order server, port, dbName, user, password, and an empty string
            // fails the same way as null, so the exception names the first missing value; an empty
            // password is refused too.
            if (string.IsNullOrEmpty(server))
                throw new ArgumentNullException("server");
            if (string.IsNullOrEmpty(port))
                throw new ArgumentNullException("port");
            if (string.IsNullOrEmpty(dbName))
                throw new ArgumentNullException("dbName");
            if (string.IsNullOrEmpty(user))
                throw new ArgumentNullException("user");
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");
            _server = server;
            _port = port;
            _dbName = dbName;
            _user = user;
            _password = password;
            this.AllowZeroDatetime = allowZeroDatetime;
        }
        #endregion  构造函数

        #region 基础数据操作(增删改查方法)
        /// <summary>
        /// Two characters, the opening then the closing quote for names; MySQL uses a backtick for
        /// both, so a column Name is written `Name`.
        /// </summary>
        protected override string GetBrackets()
        {
            return "``";
        }

        /// <summary>
        /// Each call builds a new, unopened MySqlConnection from the current connection string; the
        /// caller owns it and opens it.
        /// </summary>
        public override IDbConnection CreateConnection()
        {
            IDbConnection connection = null;
            if(connection == null)
            {
                connection = new MySql.Data.MySqlClient.MySqlConnection();
                connection.ConnectionString = GetConnectionString();
                // The ORM leaves null and empty values out of an INSERT and has the server fill the NOT NULL columns
                // (MySQL's non-strict mode); MariaDB 10.2 and MySQL 5.7 on are strict by default
                var opened = (MySqlConnection)connection;
                // The handler is attached before the caller opens the connection and runs on every
                // change to Open, including a reopen after Close. So each session the pool hands
                // out gets its sql_mode reset before any ORM statement runs on it.
                opened.StateChange += (s, e) => { if (e.CurrentState == ConnectionState.Open) new MySqlCommand("SET SESSION sql_mode = 'NO_ENGINE_SUBSTITUTION'", opened).ExecuteNonQuery(); };
            }
            else
            {
                if(connection.State == ConnectionState.Closed || connection.State == ConnectionState.Broken)
                {
                    connection.Dispose();
                    connection = null;
                    connection = new MySql.Data.MySqlClient.MySqlConnection();
                    connection.ConnectionString = GetConnectionString();
                }
            }
            return connection;
        }

        public override IDbDataAdapter CreateDataAdapter()
        {
            // Returns an adapter with no commands or connection set; the caller supplies them.
            return new MySqlDataAdapter();
        }

        public override string GetConnectionString()
        {
            // Fields are inserted verbatim. Charset=utf8mb4 matches the utf8mb4 tables and columns
            // created below. Allow User Variables=True lets SQL text use @name session variables
            // without the driver treating them as missing parameters. The bool is written as True
            // or False, e.g. Allow Zero Datetime=False by default.
            return $"server={_server};port={_port};user id={_user}; password={_password}; database={_dbName}; Charset=utf8mb4;pooling=true;SslMode=Preferred;Allow User Variables=True;Allow Zero Datetime={this.AllowZeroDatetime}";
        }

        public override string GetHost()
        {
            // Only the server name; the port is not included.
            return _server;
        }
        #endregion 基础数据操作(增删改查方法)

        #region 创建表
        /// <summary>
        /// Maps the ORM base types to the MySQL type keywords that GetColumnSql switches on; any
        /// other value falls back to varchar and is then built as a StringTypeAttribute column.
        /// </summary>
        public override string ConvertToDbTypeName(BaseDataType dataType)
        {
            string s = "";
            switch (dataType)
            {
                case BaseDataType.Char:
                    s = "char";
                    break;
                case BaseDataType.DateTime:
                    s = "timestamp";
                    break;
                case BaseDataType.Int:
                    s = "int";
                    break;
                case BaseDataType.Numeric:
                    s = "numeric";
                    break;
                case BaseDataType.String:
                    s = "varchar";
                    break;
                case BaseDataType.Text:
                    s = "text";
                    break;
                default:
                    s = "varchar";
                    break;
            }
            return s;
        }

        /// <summary>
        /// Returns one script holding every statement, or an empty array when the table exists and
        /// drop is Return. A new table, or any table under Drop, is dropped if present and then
        /// created. Otherwise each model column is compared with the existing one and gets a
        /// modify, change or add statement. AlterAndDropColumn also drops columns the model lacks,
        /// and indexes are then rebuilt from the model.
        /// </summary>
        public override string[] GetInitialTableSql(TableSchema tableSchema, string tableNamePrefix, string tableNameSuffix, TableExistOperationType drop, DbObjectType type = DbObjectType.Table)
        {
            // A null schema, an empty table name or a schema with no columns is refused with an
            // exception naming the model type.
            if (tableSchema == null)
                throw new Exception("This tableSchema is null.");
            if (tableSchema.Table.Name == "")
                throw new Exception("The tableSchema of " + tableSchema.Owner.Owner.FullName + " has no TableName value.");
            if (tableSchema.Columns.Length == 0)
                throw new Exception("The tableSchema of " + tableSchema.Owner.Owner.FullName + " has no data column.");

            StringBuilder reVal = new StringBuilder();
            bool twoField = false;
            // Prefix and suffix wrap the model name, e.g. prefix t_, name User and suffix _bak
            // give t_User_bak. That full name is used for the lookup and every statement, while
            // COMMENT below keeps the bare model name.
            string tableName = tableNamePrefix + tableSchema.Table.Name + tableNameSuffix;

            // An empty result means the table does not exist yet; only the first entry is used
            // afterwards.
            var dbOldTable = GetDbTableSchemas(tableName);
            //表已经存在，并且不处理已经存在的表
            if (dbOldTable.Length > 0 && drop == TableExistOperationType.Return)
            {
                return new string[] { };
            }
            DataTable dt = null;
            // old names of the columns renamed below: the drop of columns the model lacks leaves them
            var renamed = new List<string>();

            // Full rebuild path, taken for a missing table or when drop is Drop; any data already
            // in the table is lost because the table is dropped first.
            if (dbOldTable.Length == 0 || drop == TableExistOperationType.Drop)
            {
                reVal.Append("drop table if exists " + tableName + ";\r\n");
                reVal.Append("create table ");
                reVal.Append(tableName ?? "");
                reVal.Append(" ( ");
                // Redundant fields have no column of their own and are skipped; twoField puts the
                // separator before every written column but the first.
                foreach (ITableField field in tableSchema.Columns)
                {
                    if (field.IsRedundance)
                        continue;
                    if (twoField)
                    {
                        reVal.Append(" , \r\n");
                        twoField = false;
                    }
                    reVal.Append(this.Brackets[0] + field.ColumnName + this.Brackets[1]);
                    reVal.Append(" ");
                    reVal.Append(GetColumnSql(field));
                    twoField = true;
                }

                //为唯一索引增加一个主键 -- 20151012
                if (!string.IsNullOrEmpty(tableSchema.Table.IdColumn))
                {
                    reVal.Append(", \r\n PRIMARY KEY (");
                    reVal.Append(tableSchema.Table.IdColumn);
                    reVal.Append(")");
                }
                if (string.IsNullOrEmpty(tableSchema.Table.IdColumn) && !string.IsNullOrEmpty(tableSchema.Table.KeyColumn))
                {
                    reVal.Append(", \r\n PRIMARY KEY (");
                    reVal.Append(tableSchema.Table.KeyColumn);
                    reVal.Append(")");
                }
                reVal.Append(") ");
                // Table objects use InnoDB and any other DbObjectType uses MEMORY, whose rows live
                // only in server memory.
                reVal.AppendFormat("ENGINE={0} DEFAULT CHARSET=utf8mb4 ", type == DbObjectType.Table ? "InnoDB" : "MEMORY");
                reVal.Append("COMMENT='" + tableSchema.Table.Name + "'");
                reVal.Append(";\r\n");
            }
            else
            {
                // Alter path: model columns are walked in order. beforField holds the previous
                // column so each modified or added one is placed AFTER it. colIndex counts
                // non-redundant columns from 0 to compare with the existing column's position.
                ITableField beforField = null;
                AlterTypes oldType = AlterTypes.None;
                var oTable = dbOldTable[0];
                int colIndex = -1;
                foreach (var field in tableSchema.Columns)
                {
                    if (field.IsRedundance)
                        continue;
                    colIndex++;
                    oldType = AlterTypes.None;
                    var f1 = oTable.GetColumn(field.ColumnName);
                    if (f1 != null)
                    {
                        // A column is modified when its type, position, nullability, uniqueness,
                        // precision or scale differs, or when its length differs for a type other
                        // than DateTime or Text. E.g. a model varchar(50) over an existing
                        // varchar(30) gives alter table t modify `Name` varchar(50) ... after
                        // `Id`;
                        if (f1.DataType != field.DataType ||
                            f1.ColumnIndex != colIndex ||
                            ((f1.DataType != BaseDataType.DateTime && f1.DataType != BaseDataType.Text)
                            && (f1.Length != field.Length)) ||
                            (f1.NotNull != field.NotNull || f1.Unique != field.Unique || f1.PrecisionMS != field.PrecisionMS
                            || f1.Scale != field.Scale))
                        {
                            oldType = AlterTypes.Modify;
                            reVal.Append("alter table ");
                            reVal.Append(tableName ?? "");
                            reVal.Append(" modify ");
                            reVal.Append(this.Brackets[0] + field.ColumnName + this.Brackets[1]);
                        }
                    }
                    else
                    {
                        // When no column has the model name, an OldNameAttribute pointing at an
                        // existing column turns into CHANGE old new, which keeps the data under
                        // the new name. Without that attribute, or when the old column is gone
                        // too, the column is added.
                        var oldName = field.GetOwnerCustomerAttribute<OldNameAttribute>();
                        if (oldName != null)
                        {
                            var oldField = oTable.GetColumn(oldName.OldName);
                            if (oldField != null)
                            {
                                oldType = AlterTypes.Modify;
                                renamed.Add(oldField.ColumnName);
                                reVal.Append("alter table ");
                                reVal.Append(tableName ?? "");
                                reVal.Append(" change ");
                                reVal.Append(this.Brackets[0] + oldField.ColumnName + this.Brackets[1] + " " + this.Brackets[0] + field.ColumnName + this.Brackets[1]);
                            }
                            else
                            {
                                oldType = AlterTypes.Add;
                                reVal.Append("alter table ");
                                reVal.Append(tableName ?? "");
                                reVal.Append(" add ");
                                reVal.Append(this.Brackets[0] + field.ColumnName + this.Brackets[1]);
                            }
                        }
                        else
                        {
                            oldType = AlterTypes.Add;
                            reVal.Append("alter table ");
                            reVal.Append(tableName ?? "");
                            reVal.Append(" add ");
                            reVal.Append(this.Brackets[0] + field.ColumnName + this.Brackets[1]);
                        }
                    }

                    // Both kinds end with the full column definition. The first model column has
                    // no beforField and gets no AFTER clause, so MODIFY leaves it where it is and
                    // ADD puts it at the end.
                    if (oldType == AlterTypes.Add || oldType == AlterTypes.Modify)
                    {
                        reVal.Append(" ");
                        reVal.Append(this.GetColumnSql(field));
                        if (beforField != null)
                        {
                            reVal.Append(" after " + this.GetFormatName(beforField.ColumnName));
                        }
                        reVal.Append(";\r\n");
                    }
                    // Set for every non-redundant field, changed or not, so positions follow the
                    // model order.
                    beforField = field;
                }
            }
            //删除字段
            if (dbOldTable.Length > 0 && drop == TableExistOperationType.AlterAndDropColumn)
            {
                // Runs only for AlterAndDropColumn on an existing table. A column is dropped when
                // the model has no column of that name and it was not the source of a CHANGE
                // above. These statements end in a semicolon and space rather than a line break.
                foreach (ITableField field in dbOldTable[0].Columns)
                {
                    if (field.IsRedundance)
                        continue;
                    if (tableSchema.GetColumn(field.ColumnName) == null && !renamed.Contains(field.ColumnName))
                    {
                        reVal.AppendFormat("alter table {0} drop {1}; ", tableName, GetFormatName(field.ColumnName));
                    }
                }
            }

            //查找索引

            string sql = "SELECT INDEX_NAME FROM information_schema.statistics WHERE table_schema= @dbName AND table_name = @tableName0; ";
            // Lists the index names the table has now in the configured database. The query runs
            // before the script, so under Drop it sees the old table, and for a new table it finds
            // nothing.
            dt = GetDataTable(null, sql, CommandType.Text, CreateTableParameters(new string[] { tableName }));
            for (int i1 = 0; i1 < dt.Rows.Count; i1++)
            {
                var indexName = dt.Rows[i1]["INDEX_NAME"].ToString();
                // Every non-PRIMARY index is dropped so the model's list below can be added fresh;
                // the name is compared case-insensitively through ToUpper. Under Drop the rebuilt
                // table has none of these indexes, so none is dropped.
                if (indexName.ToUpper() != "PRIMARY" && drop != TableExistOperationType.Drop)
                {
                    reVal.AppendFormat("ALTER TABLE {0} drop index {1} ;\r\n", tableName, indexName);
                }
            }

            // Each model index is re-added with its columns quoted and comma-joined. Normal adds
            // no modifier and other types add their enum name, e.g. an index ix_n on Name and Code
            // with Using BTREE gives ALTER TABLE t ADD  INDEX ix_n (`Name`,`Code`) USING BTREE ;
            foreach (ITableIndex index in tableSchema.IndexList)
            {
                string s = null;
                foreach (string str in index.Fileds)
                {
                    if (s != null)
                        s += ",";
                    s += this.Brackets[0] + str + this.Brackets[1];
                }
                reVal.AppendFormat("ALTER TABLE {0} ADD {1} INDEX {2} ({3}) USING {4} ;\r\n", tableName, index.Type == TableIndexType.Normal ? "" : index.Type.ToString(), index.Name, s, index.Using);
            }
            // One element holding every statement, each separated by a semicolon.
            return new string[] { reVal.ToString() };
        }

        /// <summary>
        /// Builds the type, default, nullability and comment for one column. A redundant field
        /// yields an empty string, and a missing type attribute for the mapped type throws an
        /// exception naming the column.
        /// </summary>
        private string GetColumnSql(ITableField field)
        {
            StringBuilder reVal = new StringBuilder();
            if (field.IsRedundance)
                return "";
            string colType = ConvertToDbTypeName(field.DataType);
            switch (colType)
            {
                case "int":
                    {
                        IntegerTypeAttribute attr = field.GetDataTypeAttribute<IntegerTypeAttribute>();
                        if (attr == null)
                            throw new Exception(field.ColumnName + "未设置IntegerTypeAttribute。");
                        // Lengths above 11 switch to bigint, e.g. Length 20 gives bigint (20) and
                        // Length 11 gives int (11); a length of 0 or less leaves out the display
                        // width.
                        if (field.Length > 11)
                        {
                            reVal.Append("bigint ");
                        }
                        else
                        {
                            reVal.Append("int ");
                        }
                        if (field.Length > 0)
                            reVal.Append("(" + field.Length + ")");
                        // Identity columns get AUTO_INCREMENT and never a DEFAULT. Other defaults
                        // are written unquoted as their ToString text, and a null or empty default
                        // writes none.
                        if (!attr.Identity && attr.DefaultValue != null && !string.IsNullOrEmpty(attr.DefaultValue.ToString()))
                        {
                            reVal.Append("DEFAULT " + attr.DefaultValue + " ");
                        }
                        if (attr.Identity == true)
                        {
                            reVal.Append(" AUTO_INCREMENT ");
                        }
                    }
                    break;
                case "numeric":
                    {
                        var attr = field.GetDataTypeAttribute<NumericTypeAttribute>();
                        if (attr == null)
                            throw new Exception(field.ColumnName + "未设置NumericTypeAttribute。");
                        // Precision and scale come from the attribute, not the field, e.g. Length
                        // 18 and Scale 2 give numeric(18,2); the default is written unquoted.
                        reVal.Append("numeric(");
                        reVal.Append(attr.Length);
                        reVal.Append(",");
                        reVal.Append(attr.Scale);
                        reVal.Append(") ");
                        if (attr.DefaultValue != null && !string.IsNullOrEmpty(attr.DefaultValue.ToString()))
                        {
                            reVal.Append(" DEFAULT " + attr.DefaultValue);
                        }
                    }
                    break;
                case "timestamp":
                    {
                        var attr = field.GetDataTypeAttribute<DateTimeTypeAttribute>();
                        if (attr == null)
                            throw new Exception(field.ColumnName + "未设置DateTimeTypeAttribute。");
                        // Fractional-second digits come from PrecisionMS and are repeated in the
                        // CURRENT_TIMESTAMP defaults, since MySQL needs the same precision in
                        // both.
                        reVal.Append($"timestamp({attr.PrecisionMS}) ");
                        if (attr.DefaultValue is DateTimeDefaultValueTypes)
                        {
                            var defType = (DateTimeDefaultValueTypes)attr.DefaultValue;
                            if (defType == DateTimeDefaultValueTypes.CurrentTimeSpan)
                            {
                                reVal.Append($" DEFAULT CURRENT_TIMESTAMP({attr.PrecisionMS})");
                            }
                            if (defType == DateTimeDefaultValueTypes.CurrentTimeSpanOnUpdate)
                            {
                                reVal.Append($" DEFAULT CURRENT_TIMESTAMP({attr.PrecisionMS}) ON UPDATE CURRENT_TIMESTAMP({attr.PrecisionMS})");
                            }
                            // The Null default takes effect only on a nullable column; for a NOT
                            // NULL column nothing is added here and NOT NULL follows below.
                            if (defType == DateTimeDefaultValueTypes.Null && !field.NotNull)
                            {
                                reVal.Append($"NULL DEFAULT NULL");
                            }
                        }
                        else if (attr.DefaultValue == null || attr.DefaultValue is string)
                        {
                            // A string default is quoted as written, and a null default falls back
                            // to the fixed literal here; a default of any other type writes no
                            // DEFAULT.
                            reVal.Append($" DEFAULT '{(attr.DefaultValue == null ? "1970-01-01 08:00:01" : attr.DefaultValue)}'");
                        }
                    }
                    break;
                case "char":
                    {
                        var attr = field.GetDataTypeAttribute<CharTypeAttribute>();
                        if (attr == null)
                            throw new Exception(field.ColumnName + "未设置CharTypeAttribute。");
                        // Only the keyword is written, with no length from the attribute.
                        reVal.Append("char ");

                    }
                    break;
                case "text":
                    {
                        var attr = field.GetDataTypeAttribute<TextTypeAttribute>();
                        if (attr == null)
                            throw new Exception(field.ColumnName + "未设置TextTypeAttribute。");
                        // The attribute's length goes inside text(n), and the column is stored as
                        // utf8mb4 like the table.
                        reVal.Append("text(");
                        reVal.Append(attr.Length);
                        reVal.Append(") CHARACTER SET utf8mb4");
                    }
                    break;
                case "varchar":
                    {
                        var attr = field.GetDataTypeAttribute<StringTypeAttribute>();
                        if (attr == null)
                            throw new Exception(field.ColumnName + "未设置StringTypeAttribute。");
                        reVal.Append("varchar(");
                        reVal.Append(attr.Length);
                        reVal.Append(") CHARACTER SET utf8mb4 ");
                        // an empty default is kept on a NOT NULL column: a row saved without the value gets the empty string
                        if (attr.DefaultValue != null && (field.NotNull || !string.IsNullOrEmpty(attr.DefaultValue.ToString())))
                        {
                            // Value-type defaults are unboxed as int, so an int or int-based enum
                            // default is written as its number in quotes, e.g. 3 gives DEFAULT
                            // '3'; a bool or other value type throws InvalidCastException.
                            reVal.Append(" DEFAULT '" + (attr.DefaultValue.GetType().IsValueType ? (int)attr.DefaultValue : attr.DefaultValue) + "'");
                        }
                    }
                    break;
            }
            // NOT NULL follows the type and default, and every column carries its own name as its
            // COMMENT.
            if (field.NotNull == true)
            {
                reVal.Append(" NOT NULL ");
            }
            reVal.Append(" COMMENT '" + field.ColumnName + "'");
            return reVal.ToString();
        }
        #endregion 创建表

        #region 创建视图
        /// <summary>
        /// Builds a view that UNIONs the same column list from each prefixed sub table, e.g. sub
        /// tables A and B give create view p_V as select x,y from p_A union select x,y from p_B ;.
        /// UNION without ALL drops rows that appear in more than one table. Return with an existing
        /// object gives an empty array.
        /// </summary>
        public override string[] GetInitialUnionViewSql(TableSchema baseTable, string tableNamePrefix, ITable[] subTables, TableExistOperationType opType)
        {
            if (baseTable == null)
                throw new ArgumentNullException("baseTable");

            var dbOldTable = GetDbTableSchemas(baseTable.Table.Name);
            //表已经存在，并且不处理已经存在的表
            if (dbOldTable.Length > 0 && opType == TableExistOperationType.Return)
            {
                return new string[] { };
            }

            // The column list comes from the base schema, skipping redundant fields, and every
            // SELECT shares it so the union's columns line up.
            ITableField[] fields = baseTable.Columns;
            StringBuilder fieldBuilder = new StringBuilder();
            bool twoField = false;
            if (baseTable == null || fields == null || subTables == null)
                throw new Exception(" Arguments view ,viewFields or subTables is null.");
            foreach (ITableField field in fields)
            {
                if (field.IsRedundance)
                    continue;
                if (twoField)
                    fieldBuilder.Append(",");
                fieldBuilder.Append(GetFormatName(field.ColumnName));
                twoField = true;
            }

            twoField = false;

            StringBuilder selectSql = new StringBuilder();
            // Drop, Alter and AlterAndDropColumn all replace the view; any other type issues only
            // create view.
            if (opType == TableExistOperationType.Drop || opType == TableExistOperationType.Alter || opType == TableExistOperationType.AlterAndDropColumn)
            {
                selectSql.AppendFormat("drop VIEW if EXISTS  {0}; ", tableNamePrefix + baseTable.Table.Name);
            }
            selectSql.AppendFormat("create view {0} as  ", tableNamePrefix + baseTable.Table.Name);
            // twoField is reused here to put union between the SELECTs.
            foreach (ITable table in subTables)
            {
                if (twoField)
                    selectSql.Append(" union ");
                selectSql.AppendFormat("select {0} from {1} ", fieldBuilder.ToString(), (tableNamePrefix + table.Name));
                twoField = true;
            }
            selectSql.Append(";");
            return new string[] { selectSql.ToString() };
        }

        /// <summary>
        /// Builds a view over the model's left table, aliased A, joining one foreign table per
        /// distinct key and pulling view fields from those joins. Plain fields come from A, while
        /// IViewField fields name their source column and alias. aliaCode hands out the letters B,
        /// C and on as new joins are needed, and aliasCodeList makes later fields over the same key
        /// reuse the same join.
        /// </summary>
        public override string[] GetInitialJoinViewSql(TableSchema tableSchema, string tableNamePrefix, TableExistOperationType opType)
        {
            if (tableSchema == null)
                throw new ArgumentNullException("tableSchema");
            var dbOldTable = GetDbTableSchemas(tableSchema.Table.Name);
            //表已经存在，并且不处理已经存在的表
            if (dbOldTable.Length > 0 && opType == TableExistOperationType.Return)
            {
                return new string[] { };
            }

            ITableField[] fields = tableSchema.Columns;
            StringBuilder selectFields = new StringBuilder("");
            StringBuilder selectFrom = new StringBuilder();

            // The table must implement IJoinView; otherwise joinView is null and reading LeftModel
            // below throws NullReferenceException.
            IJoinView joinView = tableSchema.Table as IJoinView;

            string viewName = tableNamePrefix + tableSchema.Table.Name;

            IMyType leftType = MyType.GetType(joinView.LeftModel);
            string leftTableName = tableNamePrefix + leftType.GetTableName();

            Dictionary<string, int> aliasCodeList = new Dictionary<string, int>();

            // 65 is the character code of A, the left table alias; each new join increments it
            // first, so the first join gets B.
            int aliaCode = 65;//A
            foreach (ITableField objField in fields)
            {
                if (objField.IsRedundance)
                    continue;
                if (objField is IViewField)
                {
                    IViewField viewField = (IViewField)objField;
                    string fieldName = "";
                    char alian = (char)aliaCode;
                    // A view field whose OnField is not a property of the left model is left out
                    // of the view.
                    PropertyInfo info = leftType.GetProperty(viewField.OnField, true);
                    if (info == null)
                        continue;
                    #region FieldMode.ExtensionField
                    // Modes ordered at or below Merge take the joined table from the
                    // ForeignerKeyAttribute on the OnField property, and the join is keyed by
                    // OnField alone.
                    if (viewField.FieldMode <= FieldMode.Merge)
                    {
                        ForeignerKeyAttribute fkAttr = info.GetCustomAttribute<ForeignerKeyAttribute>();
                        if (fkAttr == null)
                            throw new Exception("字段" + viewField.OnField + "未设置ForeignerKeyAttribute特性");

                        IMyType foreignType = MyType.GetType(fkAttr.ModelType);
                        if (!aliasCodeList.ContainsKey(viewField.OnField))
                        {
                            string foreignTableName = tableNamePrefix + foreignType.GetTableName();
                            string foreignFkField = GetFormatName(foreignType.GetTableField(fkAttr.KeyColumn).ColumnName);
                            string onField = GetFormatName(leftType.GetTableField(viewField.OnField).ColumnName);
                            aliaCode++;
                            aliasCodeList.Add(viewField.OnField, aliaCode);
                            // Like joins with like; Equal, NotEqual and any other operator join
                            // with =.
                            string onSymbol = "=";
                            switch (viewField.OperatorType)
                            {
                                case OperatorType.Equal:
                                case OperatorType.NotEqual:
                                    {
                                        onSymbol = "=";
                                    }
                                    break;
                                case OperatorType.Like:
                                    {
                                        onSymbol = "like";
                                    }
                                    break;
                            }
                            // The join keyword follows the view's JoinType, with left join when no
                            // case matches.
                            string rightTable = "left join";
                            switch (joinView.JoinType)
                            {
                                case JoinType.Inner:
                                    rightTable = "inner join";
                                    break;
                                case JoinType.Full:
                                    rightTable = "out join";
                                    break;
                                case JoinType.Left:
                                    rightTable = "left join";
                                    break;
                                case JoinType.Right:
                                    rightTable = "right join";
                                    break;
                            }
                            // E.g. a DeptId key to Dept.Id as the first join gives left join
                            // p_Dept as B on A.DeptId = B.Id, with the names as GetFormatName
                            // writes them.
                            selectFrom.Append($" {rightTable} {foreignTableName} as {(char)aliaCode}" +
                                $" on A.{onField} {onSymbol} {(char)aliaCode}.{foreignFkField}");
                        }
                        // Text takes the column named by the attribute's TextColumnFormatString;
                        // Merge takes FromField and throws when the foreign model has no such
                        // field.
                        if (viewField.FieldMode == FieldMode.Text)
                        {
                            fieldName = GetFormatName(foreignType.GetTableField(fkAttr.TextColumnFormatString).ColumnName);
                        }
                        if (viewField.FieldMode == FieldMode.Merge)
                        {
                            var tField = foreignType.GetTableField(viewField.FromField);
                            if (tField == null)
                                throw new Exception($"字段{viewField.ColumnName}关联的扩展字段{viewField.FromField}不存在");
                            fieldName = GetFormatName(tField.ColumnName);
                        }
                        // The alias always comes from the dictionary, so a field whose join an
                        // earlier field made still points at that join's letter.
                        alian = (char)aliasCodeList[viewField.OnField];
                    }
                    #endregion FieldMode.ExtensionField
                    else if (viewField.FieldMode == FieldMode.Extend)
                    {
                        // Extend joins FromModel directly through FromFkField. Keying by the
                        // model's GUID plus OnField gives two joins on the same OnField to
                        // different models separate aliases.
                        string aliasKey = viewField.FromModel.GUID.ToString() + viewField.OnField;
                        IMyType foreignType = MyType.GetType(viewField.FromModel);
                        if (!aliasCodeList.ContainsKey(aliasKey))
                        {
                            aliaCode++;
                            aliasCodeList.Add(aliasKey, aliaCode);
                            string foreignTableName = tableNamePrefix + foreignType.GetTableName();
                            string foreignFkField = GetFormatName(foreignType.GetTableField(viewField.FromFkField).ColumnName);
                            string onField = GetFormatName(leftType.GetTableField(viewField.OnField).ColumnName);
                            string onSymbol = "=";
                            switch (viewField.OperatorType)
                            {
                                case OperatorType.Equal:
                                case OperatorType.NotEqual:
                                    {
                                        onSymbol = "=";
                                    }
                                    break;
                                case OperatorType.Like:
                                    {
                                        onSymbol = "like";
                                    }
                                    break;
                            }
                            string joinType = "left join";
                            switch (joinView.JoinType)
                            {
                                case JoinType.Inner:
                                    joinType = "inner join";
                                    break;
                                case JoinType.Full:
                                    joinType = "full join";
                                    break;
                                case JoinType.Left:
                                    joinType = "left join";
                                    break;
                                case JoinType.Right:
                                    joinType = "right join";
                                    break;
                            }
                            selectFrom.Append($" {joinType} {foreignTableName} as {(char)aliaCode}" +
                                $" on A.{onField} {onSymbol} {(char)aliaCode}.{foreignFkField}");
                        }

                        fieldName = GetFormatName(foreignType.GetTableField(viewField.FromField).ColumnName);
                        alian = (char)aliasCodeList[aliasKey];
                    }
                    // Each view field becomes alias.column as 'ColumnName', with the trailing
                    // comma trimmed when the SELECT is assembled.
                    selectFields.Append($"{alian}.{fieldName} as '{viewField.ColumnName}'");
                    selectFields.Append(",");
                }
                else
                {
                    selectFields.Append("A." + GetFormatName(objField.ColumnName));
                    selectFields.Append(",");
                }
            }

            StringBuilder selectSql = new StringBuilder();
            if (opType == TableExistOperationType.Drop || opType == TableExistOperationType.Alter || opType == TableExistOperationType.AlterAndDropColumn)
            {
                selectSql.Append("drop view if exists " + viewName + ";\r\n");
            }
            selectSql.AppendFormat("create view {0} as  ", viewName);
            // E.g. select A.Id,B.Name as 'DeptName' from p_User as A left join p_Dept as B on
            // A.DeptId = B.Id; joins appear in the order their first field was met.
            selectSql.AppendFormat("select {0} from {1} as A {2}",
                selectFields.ToString().TrimEnd(','), leftTableName, selectFrom.ToString());
            selectSql.Append(";");
            return new string[] { selectSql.ToString() };
        }
        #endregion 创建视图

        #region 获取数据库表结构及信息

        /// <summary>
        /// Returns one row per table or view in the configured schema, with NAME, ALIAS (the table
        /// comment), IS_VIEW and KEY. KEY is filled from a second query with the primary-key
        /// columns joined by commas, e.g. Id,Code for a two-column key.
        /// </summary>
        public override DataTable GetTables(params string[] tableNameList)
        {
            var sql = "SELECT a.TABLE_NAME as 'NAME', a.TABLE_COMMENT as  'ALIAS',a.TABLE_TYPE='VIEW' as 'IS_VIEW','' as 'KEY' ,a.*   from information_schema.`TABLES` a where a.`TABLE_SCHEMA` like @dbName";
            var sql2 = "SELECT k.column_name,table_name,table_schema FROM information_schema.table_constraints a JOIN information_schema.key_column_usage k USING (constraint_name,table_schema,table_name) WHERE a.constraint_type='PRIMARY KEY' AND a.table_schema=@dbName";
            var op = " and ";
            string whereStr1 = "";
            if (tableNameList != null && tableNameList.Length > 0)
            {
                // 1<>1 starts the OR chain so each name can be appended as or .... Names are
                // matched with LIKE against @tableName0, @tableName1 and on, so % and _ in a name
                // act as wildcards. Both queries get the same filter and the same parameter set.
                whereStr1 = " 1<>1";
                for (int i = 0; i < tableNameList.Length; i++)
                {
                    whereStr1 += " or a.TABLE_NAME like @tableName" + i;
                }
                sql += " and (" + whereStr1 + ")";
                sql2 += " " + op + " (" + whereStr1 + ")";
            }
            var dt0 = this.GetDataTable(null, sql, CommandType.Text, CreateTableParameters(tableNameList));
            var dt = this.GetDataTable(null, sql2, CommandType.Text, CreateTableParameters(tableNameList));
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // The table name is spliced into the DataTable filter text; name finds the
                    // NAME column because DataTable column lookup ignores case when only one
                    // column matches.
                    var drs = dt0.Select("name='" + dr["table_name"].ToString() + "'");
                    if (drs.Length > 0)
                    {
                        if (!string.IsNullOrEmpty(drs[0]["key"] as string))
                        {
                            drs[0]["key"] = drs[0]["key"]?.ToString() + ",";
                        }
                        drs[0]["key"] = drs[0]["key"]?.ToString() + dr["column_name"].ToString();
                    }
                }
                // Marks the KEY edits as unchanged so the table reads as freshly loaded.
                dt0.AcceptChanges();
            }
            return dt0;
        }

        public override DataTable GetTableColumns(string tableName)
        {
            // One row per column of the table, with the NAME, ISNULLABLE, XTYPE, ALIAS, INDEX,
            // LENGTH, PREC, SCALE and PRECISION aliases over information_schema.COLUMNS; both the
            // schema and the table name are LIKE matches.
            string sql = "SELECT a.COLUMN_NAME as 'NAME',a.IS_NULLABLE as 'ISNULLABLE',a.DATA_TYPE as 'XTYPE',a.COLUMN_COMMENT as 'ALIAS',a.ORDINAL_POSITION as 'INDEX',"
                + "a.CHARACTER_MAXIMUM_LENGTH as 'LENGTH',a.NUMERIC_PRECISION as 'PREC',a.NUMERIC_SCALE as 'SCALE',a.DATETIME_PRECISION as 'PRECISION',a.* "
                + " from information_schema.`COLUMNS` a where a.TABLE_SCHEMA like @dbName and a.TABLE_NAME like @tableName0";
            return this.GetDataTable(null, sql, CommandType.Text, CreateTableParameters(new string[] { tableName }));
        }

        private DbParameter[] CreateTableParameters(string[] tableNameList)
        {
            List<DbParameter> parameters = new List<DbParameter> { new MySqlParameter("@dbName", DbName) };
            if (tableNameList != null)
            {
                for (int i = 0; i < tableNameList.Length; i++)
                {
                    parameters.Add(new MySqlParameter("@tableName" + i, tableNameList[i]));
                }
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// Normalises a MySQL type name to a SqlDbType member name before a case-insensitive
        /// Enum.Parse, which throws ArgumentException for a name with no member. E.g. mediumint
        /// becomes int, longblob becomes blob and then image, double becomes float, and enum
        /// becomes int; varchar and datetime parse as they are.
        /// </summary>
        public override SqlDbType ConvertToSqlDbType(object type)
        {
            string str = type.ToString().ToLower();

            if (str.StartsWith("medium"))
                str = str.Remove(0, 6);
            if (str.StartsWith("long"))
                str = str.Remove(0, 4);
            if (str.Equals("blob"))
                str = "image";
            if (str.Equals("double"))
                str = "float";
            if (str.Equals("enum"))
                str = "int";
            if (str.Equals("tinytext"))
                str = "text";
            return (SqlDbType)Enum.Parse(typeof(SqlDbType), str, true);
        }
        #endregion 获取数据库表结构及信息

        #region 全局参数

        public override DbParameter CreateParameter()
        {
            return new MySqlParameter();
        }

        /// <summary>
        /// Name and value are written into the SQL text as given, so a string value must carry its
        /// own quotes, e.g. name max_connections and value 500 run set global max_connections =
        /// 500;.
        /// </summary>
        public void SetGlobalValue(string name, string value)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("set global {0} = {1};", name, value);
            Execute(null, sql.ToString(), SqlQueryType.Set, CommandType.Text);
        }

        public DataTable GetGlobalValues()
        {
            // Same text as SHOW_VARIABLES; the result has one row per variable.
            string sql = "show variables;";
            return GetDataTable(null, sql);
        }

        #endregion 全局参数

        #region Timer

        /// <summary>
        /// Hyphens in the key become underscores, the same rewrite ExecuteAt applies, so a key such
        /// as a-b-c names the event a_b_c; IF EXISTS makes a missing event a no-op.
        /// </summary>
        public override int DropTimer(string key)
        {
            key = key.Replace("-", "_");
            var sql = string.Format("DROP EVENT IF EXISTS `{0}`;", key);
            return this.ExecuteByTransaction(null, sql);
        }

        public override int SetTimerEnable(string key, bool enable)
        {
            key = key.Replace("-", "_");
            var sql = string.Format("ALTER EVENT `{0}` {1};", key, enable ? "ENABLE" : "DISABLE");
            return this.ExecuteByTransaction(null, sql);
        }

        /// <summary>
        /// 对于阻塞型的定时器任务有一个严重的bug,就是commandTextList中至少要有一条sql，否则不能创建该任务，数据库会出错
        /// </summary>
        public override int ExecuteAt(string key, ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct, params string[] commandTextList)
        {
            // Replace runs before the emptiness check, so a null key throws NullReferenceException
            // rather than the message below; after the rewrite a blank key is refused.
            key = key.Replace("-", "_");
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
                throw new Exception("参数key值不允许为空。");
            // sqlList always gets two entries, both sent in one ExecuteByTransaction call. The
            // first is the DROP statement, or an empty string when drop is false; the second is
            // the CREATE EVENT statement.
            List<string> sqlList = new List<string>();
            StringBuilder builder = new StringBuilder();
            if (drop)
            {
                builder.AppendFormat("DROP EVENT IF EXISTS `{0}`;", key);
            }
            sqlList.Add(builder.ToString());
            builder.Clear();
            builder.AppendFormat("CREATE EVENT IF NOT EXISTS `{0}`", key);
            //MySql的timer实际精度为1秒,为避免混淆这里只传秒
            bool hasSetMode = false;

            if (schedule.IsInterval)
            {
                // The interval is divided by 1000 with integer division, e.g. 90500 gives EVERY 90
                // SECOND; an interval under 1000 gives 0.
                builder.AppendFormat("ON SCHEDULE EVERY {0} SECOND ", schedule.Interval / 1000);
                hasSetMode = true;
            }

            if (schedule.IsOnce)
            {
                // A one-off event fires at the schedule's next time after now, written to whole
                // seconds.
                var time = schedule.GetNextTime(DateTimeExtension.ToLongTimeStamp(DateTime.Now));

                builder.AppendFormat("ON SCHEDULE AT TIMESTAMP '{0}' ", DateTimeExtension.ToDateTime(time).ToString("yyyy-MM-dd HH:mm:ss"));
                hasSetMode = true;
            }

            // A schedule that is neither interval nor once cannot be written as an event and
            // throws.
            if (!hasSetMode)
                throw new Exception("当前定时任务，数据库不支持。");

            // selfDestruct writes NOT PRESERVE, which makes MySQL drop the event after its last
            // run; otherwise the event is kept.
            builder.AppendFormat("ON COMPLETION {0} PRESERVE ", selfDestruct ? "NOT" : "");

            // STARTS and ENDS apply only to recurring events, and only when the time is above
            // zero.
            if (!schedule.IsOnce && schedule.StartTime > 0)
            {
                builder.AppendFormat("STARTS TIMESTAMP '{0}' ", DateTimeExtension.ToDateTime(schedule.StartTime).ToString("yyyy-MM-dd HH:mm:ss"));
            }

            if (!schedule.IsOnce && schedule.EndTime > 0)
            {
                builder.AppendFormat("ENDS TIMESTAMP '{0}' ", DateTimeExtension.ToDateTime(schedule.EndTime).ToString("yyyy-MM-dd HH:mm:ss"));
            }

            builder.Append(enable ? "ENABLE " : "DISABLE ");

            builder.Append("DO ");
            // Commands are joined with nothing between them, so each must end with its own
            // semicolon; more than one is wrapped in BEGIN ... END.
            if (commandTextList.Length > 1)
                builder.Append("BEGIN ");
            foreach (string str in commandTextList)
                builder.Append(str);
            if (commandTextList.Length > 1)
                builder.Append(" END; ");
            sqlList.Add(builder.ToString());
            builder.Clear();
            return this.ExecuteByTransaction(null, sqlList.ToArray());
        }

        /// <summary>
        /// DateTime类型转字符串，格式化成MySql格式
        /// </summary>
        public override string FormatDate(DateTime dateTime)
        {
            // Six fractional digits, the most that MySQL timestamp precision allows.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
        }
        #endregion Timer

        /// <summary>
        /// 获取数据库系统版本
        /// </summary>
        public override string GetVersionNO()
        {
            // VERSION() may carry a suffix after a hyphen; only the part before the first hyphen
            // is kept, e.g. x.y.z-log gives x.y.z.
            var data = GetScalar(null, "SELECT VERSION();", CommandType.Text);
            return data.ToString().Split('-').First();
        }

        public override string GetDriverVersion()
        {
            // Reports the assembly version of the MySql.Data client library loaded in the process.
            return typeof(MySql.Data.MySqlClient.MySqlConnection).Assembly.GetName().Version.ToString();
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            // Each call returns a new MonitorInfo built over this service.
            return new MonitorInfo(this);
        }
    }
}
