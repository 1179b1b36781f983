using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using System.Data.Common;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// SQLite in-memory, non-persistent version of database service class.
    /// </summary>
    public class SqliteMemoryService: DatabaseService
    {
        /// <summary>
        /// This is a SQLite in-memory database service class that inherits from DatabaseService.
        /// </summary>
        /// <param name="logService">Input a class instance object which inherits from ILogService.</param>
        /// <param name="operationType">Database operation type.</param>
        public SqliteMemoryService(ILogService logService, OperationType operationType = OperationType.Unrestricted):
            base(logService, operationType)
        {
            DBType = DatabaseType.SqliteMemory;
        }

        /// <summary>
        /// Limit version.
        /// </summary>
        public override string LimitVersion
        {
            get
            {
                return "1.0";
            }
        }
        /// <summary>
        /// State whether support timestamp type.
        /// </summary>
        public override bool IsTimeStamp
        {
            get { return true; }
        }
        /// <summary>
        /// Limited supported basic sql function description.
        /// </summary>
        public override SqlLimitTypes SqlLimit
        {
            get
            {
                return SqlLimitTypes.OrderBySupport | SqlLimitTypes.SubTableSelect;
            }
        }

        /// <summary>
        /// Connection string of the SQLite in-memory database.
        /// </summary>
        private string _CONNECTIONSTRING = "Data Source=:memory:;Version=3; Cache Size = 30000;" +
                          "New=True;Pooling=False;Max Pool Size=100;LongNames = 0; Timeout = 1000; NoTXN = 0; SyncPragma = NORMAL; StepAPI = 0";

        /// <summary>
        /// Create a database connection object with the connection string set.
        /// </summary>
        /// <returns></returns>
        public override IDbConnection CreateConnection()
        {
            SQLiteConnection conn = new SQLiteConnection();
            // Every call returns a new, unopened connection, and the caller owns it and must open
            // and dispose it.
            conn.ConnectionString = GetConnectionString();
            return conn;
        }
        /// <summary>
        /// Create a DataAdapter object to fill data.
        /// </summary>
        /// <returns></returns>
        public override IDbDataAdapter CreateDataAdapter()
        {
            return new SQLiteDataAdapter();
        }
        /// <summary>
        /// Get the connection string of the current SQLite database.
        /// </summary>
        /// <returns></returns>
        public override string GetConnectionString()
        {
            return _CONNECTIONSTRING;
        }
        /// <summary>
        /// Get the host string of the current database.
        /// </summary>
        /// <returns></returns>
        public override string GetHost()
        {
            // The host is the local internal IP because an in-memory database has no server of its
            // own.
            return GetInternalIp(false);
        }
        /// <summary>
        /// Converts base data types to database-specific type names.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public override string ConvertToDbTypeName(BaseDataType dataType)
        {
            string dbTypeName = "";
            switch (dataType)
            {
                case BaseDataType.Char:
                    dbTypeName = "char";
                    break;
                case BaseDataType.TimeStamp:
                    dbTypeName = "timestamp";
                    break;
                case BaseDataType.Integer:
                    dbTypeName = "int";
                    break;
                case BaseDataType.Numeric:
                    dbTypeName = "numeric";
                    break;
                case BaseDataType.String:
                    dbTypeName = "varchar";
                    break;
                case BaseDataType.Text:
                    dbTypeName = "text";
                    break;
                default:
                    dbTypeName = "varchar";
                    break;
            }

            return dbTypeName;
        }
        /// <summary>
        /// Gets the sql used to create the table based on the contents of the structure.
        /// </summary>
        /// <param name="tableSchema">The usage of DBSchemaUtil class.</param>
        /// <param name="tableNamePrefix">Database table name prefix.</param>
        /// <param name="tableNameSuffix">The suffix of the database table name.</param>
        /// <param name="drop">Whether to delete a table when it exists.</param>
        /// <returns></returns>
        public override string[] GetInitialTableSql(TableSchema tableSchema, string tableNamePrefix, string tableNameSuffix, TableExistOperationType drop, DbObjectType type = DbObjectType.Table)
        {
            #region Valid

            if (tableSchema == null)
            {
                throw new System.Exception("This tableSchema is null.");
            }
            // Only an exactly empty name is rejected here; a null name passes this test.
            if (tableSchema.Table.Name == "")
            {
                throw new System.Exception("This tableSchema's 'TableName' is null.");
            }
            // An empty column list is rejected, but a list in which every field is redundant still
            // yields "create table ... ( )".
            if (tableSchema.Columns.Length == 0)
            {
                throw new System.Exception("This tableSchema has no data column.");
            }

            #endregion

            StringBuilder sb = new StringBuilder();
            bool hasWrite = false;

            // The name is prefix + table name + suffix with nothing between them, e.g. prefix
            // "t_", name "User", suffix "" gives "t_User"; it is then wrapped in square brackets
            // in both statements below.
            string tableName = tableNamePrefix + tableSchema.Table.Name + tableNameSuffix;

            //table
            if (drop == TableExistOperationType.Drop)
            {
                // The drop and the create go into one string separated by ";\r\n", so the caller
                // receives a single array element that holds both statements.
                sb.Append("drop table if exists [" + tableName + "];\r\n");
            }

            sb.Append("create table ");
            // Without Drop the create is guarded with "if not exists", so an existing table keeps
            // its old columns and this statement does nothing to it.
            if (drop != TableExistOperationType.Drop)
            {
                sb.Append(" if not exists ");
            }
            sb.Append("[" + tableName + "]");
            sb.Append(" ( ");

            foreach (ITableField tableField in tableSchema.Columns)
            {
                // Redundant fields get no column at all, and they also leave hasWrite untouched,
                // so no stray separator is written for them.
                if (tableField.IsRedundance)
                {
                    continue;
                }
                // The separator is written before every column except the first one that is
                // emitted, so the list never begins or ends with a comma even when the first or
                // last fields are skipped.
                if (hasWrite == true)
                {
                    sb.Append(" , \r\n");
                    hasWrite = false;
                }

                sb.Append(tableField.ColumnName);
                sb.Append(" ");

                string dbTypeName = ConvertToDbTypeName(tableField.DataType);
                // The branch is chosen by the type name from ConvertToDbTypeName, so any data type
                // that maps to "varchar", including unlisted ones, falls into the default
                // branch and needs a StringTypeAttribute.
                switch (dbTypeName)
                {
                    case "int":
                        IntegerTypeAttribute iat = tableField.GetDataTypeAttribute<IntegerTypeAttribute>();
                        if (iat == null)
                        {
                            throw new System.Exception(tableField.ColumnName + "未设置IntegerTypeAttribute。");
                        }
                        sb.Append("int ");
                        if (iat.DefaultValue != null)
                        {
                            // Default values are always written as quoted literals with single
                            // quotes doubled, so a default of O'Neil becomes DEFAULT('O''Neil')
                            // and a numeric default such as 5 becomes DEFAULT('5').
                            sb.Append(" DEFAULT('" + iat.DefaultValue?.ToString()?.Replace("'", "''") + "')");
                        }
                        break;
                    case "numeric":
                        NumericTypeAttribute nta = tableField.GetDataTypeAttribute<NumericTypeAttribute>();
                        if (nta == null)
                        {
                            throw new System.Exception(tableField.ColumnName + "未设置NumericTypeAttribute。");
                        }
                        // Length and Scale are emitted as given, e.g. Length 10 and Scale 2 give
                        // "numeric(10,2)"; nothing here checks their range.
                        sb.Append("numeric(");
                        sb.Append(nta.Length);
                        sb.Append(",");
                        sb.Append(nta.Scale);
                        sb.Append(") ");
                        if (nta.DefaultValue != null)
                        {
                            sb.Append(" DEFAULT('" + nta.DefaultValue?.ToString()?.Replace("'", "''") + "')");
                        }
                        break;
                    case "timestamp":
                        // Timestamp columns never read an attribute, so they get no default value
                        // and no length.
                        sb.Append("timestamp ");
                        break;
                    case "text":
                        sb.Append("text ");
                        break;
                    case "char":
                        CharTypeAttribute cta = tableField.GetDataTypeAttribute<CharTypeAttribute>();
                        if (cta == null)
                        {
                            throw new System.Exception(tableField.ColumnName + "未设置CharTypeAttribute。");
                        }
                        sb.Append("char ");
                        if (cta.DefaultValue != null)
                        {
                            sb.Append(" DEFAULT('" + cta.DefaultValue?.ToString()?.Replace("'", "''") + "')");
                        }
                        break;
                    default:
                        StringTypeAttribute sta = tableField.GetDataTypeAttribute<StringTypeAttribute>();
                        if (sta == null)
                        {
                            throw new System.Exception(tableField.ColumnName + "未设置StringTypeAttribute。");
                        }
                        sb.Append("varchar(");
                        sb.Append(sta.Length);
                        sb.Append(") ");
                        if (sta.DefaultValue != null)
                        {
                            sb.Append(" DEFAULT('" + sta.DefaultValue?.ToString()?.Replace("'", "''") + "')");
                        }
                        break;
                }

                // Only the field that is the same reference as IdField gets PRIMARY KEY, and the
                // constraints are always added in the order PRIMARY KEY, UNIQUE, NOT NULL.
                if (tableSchema.IdField != null && tableField == tableSchema.IdField)
                {
                    sb.Append(" PRIMARY KEY ");
                }
                if (tableField.Unique == true)
                {
                    sb.Append(" UNIQUE ");
                }
                if (tableField.NotNull == true)
                {
                    sb.Append(" NOT NULL ");
                }

                hasWrite = true;
            }

            sb.Append(")");

            return new string[] { sb.ToString() };
        }

        /// <summary>
        /// Create Parameter.
        /// </summary>
        /// <returns></returns>
        public override DbParameter CreateParameter()
        {
            return new SQLiteParameter();
        }

        /// <summary>
        /// FormatDate.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public override string FormatDate(DateTime dateTime)
        {
            // Dates become text with microsecond precision and no time zone, e.g. 2020-01-02
            // 03:04:05.123456; DateTime.Kind is not taken into account.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
        }

        /// <summary>
        /// Gets the database version number.
        /// </summary>
        /// <returns></returns>
        public override string GetVersionNO()
        {
            return "1.0";
        }
    }
}
