/*
 * Provides the provider-neutral part of a database service. Abstract members let each subclass
 * supply connections, adapters, parameters, DDL text and schema queries; the concrete methods run
 * batched, single, transactional and query commands on top of them. The execute and query methods
 * mostly follow one path: OpenConnection gets a connection from CreateConnection and opens it,
 * parameters are bound, the command runs, and the SQL goes to LogDbSql. Errors are reported to the
 * caller's callback as a DbExceptionMessage, and when AutoCloseConnection is set the connection
 * goes to CloseConnection, which moves it through three static dictionaries and closes it on a
 * background task about 100 ms later. The schema methods turn rows from GetTables and
 * GetTableColumns into DBModel, TableSchema and ClassSchema objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.DBServices {
    /// <summary>
    /// Subclasses implement the abstract members and set DBType. Most methods take an exception
    /// callback that receives each database error they catch and log, instead of letting it
    /// propagate.
    /// </summary>
    public abstract class DatabaseService : BaseService, IDatabaseService {

        public abstract SelectSqlLimitType SelectSqlLimit { get; }

        public abstract DeleteSqlLimitType DeleteSqlLimit { get; }

        public abstract bool IsTimeStamp { get; }

        public abstract string FormatDate(DateTime dateTime);

        /// <summary>
        /// Parsed with System.Version in CheckVersionNO, so it must be a dotted numeric string such
        /// as "5.7"; any other text makes that method throw.
        /// </summary>
        public abstract string LimitVersion { get; }

        /// <summary>
        /// Compared against LimitVersion in CheckVersionNO, so it has the same dotted numeric
        /// format requirement.
        /// </summary>
        public abstract string GetVersionNO();

        /// <summary>
        /// Called by OpenConnection and by the four-command GetDataAdapter; a null result makes
        /// OpenConnection throw.
        /// </summary>
        public abstract IDbConnection CreateConnection();

        public abstract IDbDataAdapter CreateDataAdapter();

        public abstract string GetConnectionString();

        public abstract string GetHost();

        /// <summary>
        /// Provider factory behind every CreateParameter overload below, which only fill in name,
        /// type, size, source column and value on what it returns.
        /// </summary>
        public abstract DbParameter CreateParameter();

        /// <summary>
        /// CreateTable treats a null or empty result as "table already exists" and runs nothing;
        /// otherwise all returned statements run in one transaction through ExecuteByTransaction.
        /// </summary>
        public abstract string[] GetInitialTableSql(TableSchema tableSchema, string tableNamePrefix, string tableNameSuffix, TableExistOperationType opType, DbObjectType type = DbObjectType.Table);

        /// <summary>
        /// The returned statements are run together in one transaction by the union-view CreateView
        /// overload.
        /// </summary>
        public abstract string[] GetInitialUnionViewSql(TableSchema baseTable, string tableNamePrefix, ITable[] subTables, TableExistOperationType opType);

        /// <summary>
        /// The returned statements are run together in one transaction by the join-view CreateView
        /// overload.
        /// </summary>
        public abstract string[] GetInitialJoinViewSql(TableSchema tableSchema, string tableNamePrefix, TableExistOperationType opType);

        /// <summary>
        /// The schema methods read ALIAS, NAME, KEY, ID and IS_VIEW from its rows, with IS_VIEW "1"
        /// marking a view; they call it with no names when every table is wanted.
        /// </summary>
        public abstract DataTable GetTables(params string[] tableNameList);

        /// <summary>
        /// GetDBModelProperties requires NAME, ALIAS, ISNULLABLE, XTYPE and INDEX in each row, and
        /// reads PRECISION, PREC, SCALE and LENGTH only when the table has those columns.
        /// </summary>
        public abstract DataTable GetTableColumns(string tableName);

        public abstract string ConvertToDbTypeName(BaseDataType dataType);

        /// <summary>
        /// Receives the raw XTYPE cell from GetTableColumns; ConvertToBaseDataType then narrows the
        /// result.
        /// </summary>
        public abstract SqlDbType ConvertToSqlDbType(object type);

        public abstract string GetDriverVersion();

        /// <summary>
        /// Full form behind the shorter ExecuteAt overloads at the end of the class, which fill in
        /// defaults for drop, enable and selfDestruct.
        /// </summary>
        public abstract int ExecuteAt(string key, ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct, params string[] commandTextList);

        public abstract int DropTimer(string key);

        public abstract int SetTimerEnable(string key, bool enable);

        public OperationType ErrorDefaultOperation { get; set; }

        // 数据库构造函数中注入
        protected DatabaseService(ILogService logService, OperationType defaultOperation = OperationType.CommitAndError)
            : base(logService, false) {

            ErrorDefaultOperation = defaultOperation;
        }

        /* 链接公共缓存列表 */
        protected static ConcurrentDictionary<string, IDbConnection> ConnectionList = new ConcurrentDictionary<string, IDbConnection>();
        /* 自由链接列表 */
        protected static ConcurrentDictionary<string, IDbConnection> FreeConnectionList = new ConcurrentDictionary<string, IDbConnection>();
        /* 关闭连接列表 */
        protected static ConcurrentDictionary<string, IDbConnection> CloseConnectionList = new ConcurrentDictionary<string, IDbConnection>();

        /// <summary>
        /// Stays Unknown until a subclass assigns DBType through its protected setter.
        /// </summary>
        private DatabaseType _dbType = DatabaseType.Unknown;

        public DatabaseType DBType {
            get {
                return _dbType;
            }
            protected set {
                _dbType = value;
            }
        }

        /// <summary>
        /// One instance serves every resolution. The connection dictionaries below are static, so
        /// they are shared by every instance and every provider subclass.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        /// <summary>
        /// When true, the execute and query methods hand their connection to CloseConnection in
        /// their finally blocks; when false that step is skipped and only the MyDbConnection using
        /// block remains.
        /// </summary>
        public bool AutoCloseConnection { get; set; } = true;

        /// <summary>
        /// Evaluated on every read, so a subclass changes identifier quoting for GetFormatName by
        /// overriding GetBrackets.
        /// </summary>
        public string Brackets => GetBrackets();

        /// <summary>
        /// True when the current version is at least LimitVersion. Version compares part by part,
        /// so limit "5.7" with current "8.0.21" gives true, "5.6" gives false, and "5.10" counts as
        /// later than "5.9", unlike a string comparison.
        /// </summary>
        public virtual bool CheckVersionNO() {
            Version limitVersion = new Version(LimitVersion);
            Version currentVersion = new Version(GetVersionNO());
            return limitVersion < currentVersion || limitVersion == currentVersion;
        }

        /// <summary>
        /// Two characters, opening then closing quote; a subclass returning null or empty makes
        /// GetFormatName return the bare lower-cased name.
        /// </summary>
        protected virtual string GetBrackets() { return "[]"; }

        /// <summary>
        /// Lower-cases the name, strips any existing quotes and wraps it once. With "[]" and
        /// "[Orders]": "[orders]" loses the leading '[' to give "orders]", then the trailing ']' to
        /// give "orders", and the result is "[orders]", so a name that is already quoted is not
        /// wrapped twice.
        /// </summary>
        public string GetFormatName(string name) {
            string brackets = Brackets;
            if (string.IsNullOrEmpty(brackets)) {
                return name.ToLower();
            }
            else {
                return brackets[0] + name.ToLower().TrimStart(brackets[0]).TrimEnd(brackets[1]) + brackets[1];
            }
        }

        // 忙碌
        public bool IsBusy( string key="") {
            return false;
        }

        // 测试连接串
        public bool TestingConnection(ref string errorInfo) {
            string resultMsg = "";
            bool result = true;
            MyDbConnection dbconn = null;

            try {
                // OpenConnection only logs a failed Open, so the retry Open below is what usually
                // raises the exception that reaches the catch.
                dbconn = OpenConnection(key: "Testing");
                if (dbconn.DbConnection.State != ConnectionState.Open) {
                    dbconn.Open();
                }
            }
            catch (System.Exception ex) {
                result = false;
                this.LogError(MetaCodes.S1001, "[" + GetHost() + "]" + ex.ToString());

                resultMsg = ex.Message;
            }
            finally {
                // Runs on both paths; CloseConnection returns at once for null, which is what it
                // gets when OpenConnection itself threw.
                CloseConnection(dbconn, false);
            }

            errorInfo = resultMsg;

            return result;
        }

        /// <summary>
        /// Each call gets a connection from CreateConnection, registers it in ConnectionList under
        /// the key and brings it to Open. Failures while opening are logged but not thrown, so
        /// every caller checks DbConnection.State afterwards. An empty key throws before any
        /// connection is made.
        /// </summary>
        private MyDbConnection OpenConnection(string key="default") {
            if (string.IsNullOrEmpty(key)) {
                throw new ArgumentNullException(nameof(key));
            }

            IDbConnection dbConn = null;

            if (dbConn == null) {
                dbConn = CreateConnection();
            }
            if (dbConn == null) {
                throw new System.Exception("未获取到可用的数据库连接。");
            }
            // TryAdd also does nothing when the key is already present, so with concurrent calls
            // using the same key only the first connection stays listed under it.
            if (!ConnectionList.Values.Contains(dbConn)) {
                ConnectionList.TryAdd(key, dbConn);
            }

            try {
                // A Broken connection is closed and then reopened; a connection that is already
                // Open or busy is left as it is, and Closed or any other state is opened.
                switch (dbConn.State) {
                    case ConnectionState.Closed:
                    dbConn.Open();
                    break;
                    case ConnectionState.Broken:
                    dbConn.Close();
                    dbConn.Open();
                    break;
                    case ConnectionState.Open:
                    case ConnectionState.Connecting:
                    case ConnectionState.Executing:
                    case ConnectionState.Fetching:
                    break;
                    default:
                    dbConn.Open();
                    break;
                }
            }
            catch (System.Exception ex) {
                this.LogError(MetaCodes.S1001, "[" + GetHost() + "]" + ex.Message);
            }

            // The wrapper is returned even when opening failed, which is why callers compare the
            // state with Open before running commands.
            return new MyDbConnection(dbConn);
        }

        /// <summary>
        /// Removes the wrapper's Token from ConnectionList, parks the connection in
        /// FreeConnectionList and schedules a detached task to close it. A second call for a Token
        /// that is still parked does nothing, so one close is scheduled per parking.
        /// </summary>
        private void CloseConnection(MyDbConnection conn, bool isSelect) {
            MyDbConnection _conn = conn;
            if (_conn == null) {
                return;
            }
            /* 移除缓存 ConnectionList */
            if (ConnectionList.ContainsKey(_conn.Token)) {
                IDbConnection o = null;
                ConnectionList.TryRemove(_conn.Token, out o);
            }

            if (!FreeConnectionList.ContainsKey(_conn.Token)) {
                FreeConnectionList.TryAdd(_conn.Token, _conn.DbConnection);

                /* 异步闭关数据库连接 */
                System.Threading.Tasks.Task.Factory.StartNew(async () =>
                {
                    // A task whose Token is already in CloseConnectionList does nothing; otherwise
                    // it moves the entry from the free list to the close list before waiting.
                    if (FreeConnectionList.ContainsKey(_conn.Token) && !CloseConnectionList.ContainsKey(_conn.Token)) {
                        IDbConnection o = null;
                        FreeConnectionList.TryRemove(_conn.Token, out o);
                        CloseConnectionList.TryAdd(_conn.Token, _conn.DbConnection);

                        await Task.Delay(100);

                        // The IsDispose and IsClosed checks skip wrappers already shut down
                        // between scheduling and this point.
                        if (!_conn.IsDispose && !_conn.IsClosed) {
                            try {
                                // After the wait, Open and Broken connections (and unlisted
                                // states) are closed; one still Connecting, Executing or Fetching
                                // is left open.
                                switch (_conn.DbConnection.State) {
                                    case ConnectionState.Open:
                                    case ConnectionState.Broken:
                                    _conn.Close();
                                    break;
                                    case ConnectionState.Closed:
                                    case ConnectionState.Connecting:
                                    case ConnectionState.Executing:
                                    case ConnectionState.Fetching:
                                    break;
                                    default:
                                    _conn.Close();
                                    break;
                                }
                            }
                            catch (System.Exception ex) {
                                // Errors from the detached close are written to the console with a
                                // millisecond timestamp rather than through LogError.
                                System.Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "【Error】【操作日志】- 关闭数据库链接发生异常:" + ex.ToString());
                            }
                        }
                        // Removed whether or not a close happened, so the same Token can be parked
                        // and closed again later.
                        CloseConnectionList.TryRemove(_conn.Token, out o);
                    }
                });
            }
        }

        /// <summary>
        /// Opens a connection that the reader keeps open until the caller disposes the reader,
        /// which then closes it.
        /// </summary>
        public IDataReader GetDataReader(string commandText, CommandType commandType = CommandType.Text, params DbParameter[] paras) {

            // There is no try/catch, logging or callback here: an exception from opening or from
            // ExecuteReader reaches the caller, and AutoCloseConnection plays no part.
            IDbCommand cmd = OpenConnection(key: "default").DbConnection.CreateCommand();
            cmd.CommandType = commandType;
            cmd.CommandText = commandText;

            foreach (var p in paras) {
                cmd.Parameters.Add(p);
            }

            IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            return reader;
        }

        /// <summary>
        /// Virtual so a subclass can prepare the adapter; GetDataTable and the four-command
        /// overload both obtain theirs here.
        /// </summary>
        public virtual IDbDataAdapter GetDataAdapter() {
            return CreateDataAdapter();
        }

        /// <summary>
        /// All four commands share one new connection that is left closed, so the adapter opens
        /// and closes it around each Fill or Update.
        /// </summary>
        public IDbDataAdapter GetDataAdapter(string select, string delete, string insert, string update) {
            IDbDataAdapter adapter = GetDataAdapter();

            // CreateConnection is called directly, so this connection is neither registered in
            // ConnectionList nor passed through CloseConnection.
            IDbConnection adapterConn = CreateConnection();
            IDbCommand commandSelect = adapterConn.CreateCommand();
            commandSelect.CommandType = CommandType.Text;
            commandSelect.CommandText = select;

            IDbCommand commandDelete = adapterConn.CreateCommand();
            commandDelete.CommandType = CommandType.Text;
            commandDelete.CommandText = delete;

            IDbCommand commandInsert = adapterConn.CreateCommand();
            commandInsert.CommandType = CommandType.Text;
            commandInsert.CommandText = insert;

            IDbCommand commandUpdate = adapterConn.CreateCommand();
            commandUpdate.CommandType = CommandType.Text;
            commandUpdate.CommandText = update;

            adapter.SelectCommand = commandSelect;
            adapter.DeleteCommand = commandDelete;
            adapter.InsertCommand = commandInsert;
            adapter.UpdateCommand = commandUpdate;

            return adapter;
        }

        #region CreateParameter
        /// <summary>
        /// Value is assigned only when the argument is non-null, so passing null leaves Value as
        /// the provider created it rather than setting DBNull; the same holds for every overload
        /// below.
        /// </summary>
        public DbParameter CreateParameter(string name, DbType type, int size, string sourceColumn, object value = null) {
            DbParameter param = CreateParameter();
            param.ParameterName = name;
            param.DbType = type;
            param.Size = size;
            param.SourceColumn = sourceColumn;
            if (value != null)
                param.Value = value;

            return param;
        }

        public DbParameter CreateParameter(string name, DbType type, int size, object value = null) {
            DbParameter param = CreateParameter();
            param.ParameterName = name;
            param.DbType = type;
            param.Size = size;

            if (value != null)
                param.Value = value;

            return param;
        }

        public DbParameter CreateParameter(string name, DbType type, object value = null) {
            DbParameter param = CreateParameter();
            param.ParameterName = name;
            param.DbType = type;
            if (value != null)
                param.Value = value;

            return param;
        }

        /// <summary>
        /// Types the parameter as String and sizes it to the value's text length, e.g. 12345 gives
        /// Size 5; with no value, Size keeps the provider default.
        /// </summary>
        public DbParameter CreateParameter(string name, object value = null) {
            DbParameter param = CreateParameter();
            param.ParameterName = name;
            param.DbType = DbType.String;
            if (value != null) {
                param.Size = value.ToString().Length;
                param.Value = value;
            }

            return param;
        }
        #endregion

        /// <summary>
        /// Returns 0 without touching the database for a null schema, a null Table or a view, since
        /// views go through CreateView; otherwise it returns ExecuteByTransaction's summed result.
        /// </summary>
        public int CreateTable(Action<DbExceptionMessage> exceptionAction, TableSchema tableSchema,
            string tableNamePrefix, string tableNameSuffix, TableExistOperationType drop) {

            if (tableSchema == null || tableSchema.Table == null || tableSchema.Table.IsView) {
                return 0;
            }
            string[] sqls = GetInitialTableSql(tableSchema, tableNamePrefix, tableNameSuffix, drop, tableSchema.Table.ObjectType);
            // Nothing ran, so 0 is returned; the only trace is the info log with the table-exists
            // code.
            if (sqls == null || sqls.Length == 0) {
                this.LogInfo(MetaCodes.InitialTable_TableExists);
                return 0;
            }
            return ExecuteByTransaction(exceptionAction, sqls);
        }


        /// <summary>
        /// Handles only union views; a view whose Table is not IUnionView returns 0 here and goes
        /// through the join-view overload if it is an IJoinView.
        /// </summary>
        public int CreateView(Action<DbExceptionMessage> exceptionAction, TableSchema baseTable, ITable[] sbuTables, string prefix, TableExistOperationType drop) {

            if (baseTable == null || baseTable.Table == null || !baseTable.Table.IsView) {
                return 0;
            }

            if (baseTable.Table is IUnionView) {
                string[] sqls = GetInitialUnionViewSql(baseTable, prefix, sbuTables, drop);
                return ExecuteByTransaction(exceptionAction, sqls);
            }

            return 0;
        }


        /// <summary>
        /// Unlike the union overload, drop defaults to TableExistOperationType.Drop, and only
        /// IJoinView tables produce statements.
        /// </summary>
        public int CreateView(Action<DbExceptionMessage> exceptionAction, TableSchema view, string tableNamePrefix, TableExistOperationType drop = TableExistOperationType.Drop) {
            if (view == null || view.Table == null || !view.Table.IsView) {
                return 0;
            }
            if (view.Table is IJoinView) {
                string[] sqls = GetInitialJoinViewSql(view, tableNamePrefix, drop);
                return ExecuteByTransaction(exceptionAction, sqls);
            }

            return 0;
        }

        /// <summary>
        /// Appends the commands with no separator and sends them frequency at a time as one command
        /// text, so each text must end with its own terminator such as ';'. With five commands and
        /// frequency 2, batches go after the 2nd and 4th, and the remainder step sends the 5th.
        /// Returns the sum of ExecuteNonQuery results for the batches that ran before any error.
        /// </summary>
        public int Execute(Action<DbExceptionMessage> exceptionAction, string[] commandTextList, SqlQueryType queryType, int frequency, CommandType commandType = CommandType.Text) {
            int resultCount = 0;
            using (MyDbConnection conn = OpenConnection(key: "Execute1")) {
                // 创建命令并指定命令文本
                IDbCommand cmd = conn.DbConnection.CreateCommand();
                cmd.CommandType = commandType;

                int i = 0;
                StringBuilder batchCommand = new StringBuilder();

                // This reopen is outside the try, so if it throws the exception leaves the method
                // and the callback is not invoked.
                if (conn.DbConnection.State != ConnectionState.Open) {
                    this.LogError(MetaCodes.S1002, "Connection(Execute1) is " + conn.DbConnection.State.ToString() + ".");

                    conn.Open();
                }
                try {
                    foreach (string commandText in commandTextList) {
                        i++;
                        batchCommand.Append(commandText);
                        if (i % frequency == 0) {
                            //每stepCount条，执行一次
                            cmd.CommandText = batchCommand.ToString();

                            resultCount += cmd.ExecuteNonQuery();

                            // Emptying the builder after each send keeps an executed batch out of
                            // the next one.
                            batchCommand.Remove(0, batchCommand.Length);

                            LogDbSql(cmd.CommandText, queryType, SqlOpType.Execute);
                        }
                    }
                    if (i % frequency != 0) //如果执行完以后，还有剩余未执行的语句，把剩余的语句执行了。
                    {
                        cmd.CommandText = batchCommand.ToString();

                        resultCount += cmd.ExecuteNonQuery();

                        batchCommand.Remove(0, batchCommand.Length);

                        LogDbSql(cmd.CommandText, queryType, SqlOpType.Execute);
                    }
                }
                catch (System.Exception ex) {
                    // The first failing batch stops the rest. Every command in the input list is
                    // then logged with SqlOpType.Error, including those from batches that had
                    // already succeeded.
                    exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                    foreach (string commandText in commandTextList) {

                        LogDbSql(commandText, queryType, SqlOpType.Error);
                    }

                    this.LogError(MetaCodes.S1010, ex.ToString(), "{多条语句,请查看SQL日志}");
                }
                finally {
                    // CloseConnection only schedules the close; cmd is disposed right after,
                    // before the background task closes the connection.
                    if (AutoCloseConnection) {
                        CloseConnection(conn, false);
                    }
                    cmd.Dispose();
                }
            }
            
            return resultCount;
        }

        /// <summary>
        /// Empty text throws ArgumentNullException before a connection is opened; other failures go
        /// to the callback and logs, and the method then returns 0.
        /// </summary>
        public int Execute(Action<DbExceptionMessage> exceptionAction, string commandText, SqlQueryType queryType, CommandType commandType = CommandType.Text, params DbParameter[] paras) {

            if (string.IsNullOrEmpty(commandText)) {
                throw new ArgumentNullException(nameof(commandText));
            }

            int result = 0;
            using (MyDbConnection conn = OpenConnection(key: "Execute2")) {
                // 创建命令并指定命令文本
                var cmd = conn.DbConnection.CreateCommand();
                cmd.CommandType = commandType;
                cmd.CommandText = commandText;

                cmd.Parameters.Clear();//不管参数集合中是否有参数   都先清空

                StringBuilder sbParaValues = new StringBuilder();
                foreach (var p in paras) {
                    cmd.Parameters.Add(p);

                    // Builds the text for the SQL log as name:value pairs, e.g. parameters @id=7
                    // and @name=Ann give "@id:7,@name:Ann,", which LogDbSql receives inside braces
                    // after the SQL.
                    sbParaValues.AppendFormat("{0}:{1},", p.ParameterName, p.Value);
                }

                if (conn.DbConnection.State != ConnectionState.Open) {
                    this.LogError(MetaCodes.S1002, "Connection(Execute2) is " + conn.DbConnection.State.ToString() + ".");

                    conn.Open();
                }
                try {
                    result = cmd.ExecuteNonQuery();

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", queryType, SqlOpType.Execute);
                }
                catch (System.Exception ex) {
                    exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", queryType, SqlOpType.Error);

                    this.LogError(MetaCodes.S1011, ex.ToString(), commandText);
                }
                finally {
                    if (AutoCloseConnection) {
                        CloseConnection(conn, false);
                    }
                    cmd.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps each text as a SqlCommand with no parameters, so all of them run in the single
        /// transaction of the overload below.
        /// </summary>
        public int ExecuteByTransaction(Action<DbExceptionMessage> exceptionAction, params string[] commandList) {
            var sqlCommands = new List<SqlCommand>();
            foreach (var p in commandList) {
                sqlCommands.Add(new SqlCommand(p, Array.Empty<DbParameter>()));
            }

            return ExecuteByTransaction(exceptionAction, sqlCommands.ToArray());
        }

        /// <summary>
        /// Returns 0 for null or empty input and when the connection cannot be opened. Otherwise it
        /// runs each entry's Sql in order inside one ReadCommitted transaction and returns the
        /// summed affected-row counts. A command that throws is reported and logged, and the loop
        /// goes on with the next one.
        /// </summary>
        public int ExecuteByTransaction(Action<DbExceptionMessage> exceptionAction, params SqlCommand[] commandList) {
            if (commandList == null || commandList.Length == 0) {
                return 0;
            }

            int result = 0;

            using (MyDbConnection conn = OpenConnection(key: "Transaction1")) {
                if (conn.DbConnection.State != ConnectionState.Open) {
                    this.LogError(
                        MetaCodes.S1002,
                        "[" + GetHost() + "]Connection(Transaction1) State(" +
                        conn.DbConnection.State.ToString() + ") is not open ,try to open.");
                    try {
                        conn.Open();
                    }
                    catch (System.Exception ex) {
                        exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                        this.LogError(MetaCodes.S1001, ex.Message);
                    }
                }

                // An Open failure above was only reported and logged, so this second check returns
                // 0 before a transaction is begun on a connection that is not open.
                if (conn.DbConnection.State != ConnectionState.Open) {
                    return 0;
                }

                using (IDbTransaction tran = conn.DbConnection.BeginTransaction(IsolationLevel.ReadCommitted)) {
                    // 创建命令并指定命令文本
                    foreach (var parameter in commandList) {
                        // Entries with null or empty Sql are skipped and add nothing to the
                        // result.
                        if (!string.IsNullOrEmpty(parameter.Sql)) {
                            var cmd = conn.DbConnection.CreateCommand();
                            cmd.CommandType = CommandType.Text;
                            cmd.Transaction = tran;

                            cmd.Parameters.Clear();

                            foreach (var p in parameter.Parameters) {
                                cmd.Parameters.Add(p);
                            }

                            cmd.CommandText = parameter.Sql;

                            try {
                                result += cmd.ExecuteNonQuery();

                                // Only the SQL text is logged here, without the parameter values
                                // the single-command methods include.
                                LogDbSql(cmd.CommandText, SqlQueryType.Transaction, SqlOpType.Execute);
                            }
                            catch (System.Exception ex1) {
                                exceptionAction?.Invoke(GetDbExceptionMessage(ex1));

                                LogDbSql(parameter.Sql, SqlQueryType.Transaction, SqlOpType.Error);

                                this.LogError(MetaCodes.S1003, ex1.ToString(), parameter.Sql);
                            }
                        }
                    }
                    // A failed Commit is reported and followed by a Rollback attempt; a failure of
                    // that Rollback is logged under its own code.
                    try {
                        tran.Commit();
                    }
                    catch (System.Exception ex) {
                        exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                        this.LogError(MetaCodes.S1004, ex.ToString());

                        try {
                            tran.Rollback();
                        }
                        catch (System.Exception ex1) {
                            exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                            this.LogError(MetaCodes.S1005, ex1.ToString());
                        }
                    }
                    tran.Dispose();
                    if (AutoCloseConnection) {
                        CloseConnection(conn, false);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Starts the transaction with the provider's default isolation level, unlike the
        /// ReadCommitted used by the batch overload. Commit sits inside the same try as the
        /// command, so a failing Commit also leads to a Rollback attempt, and the method returns 0
        /// whenever that catch runs.
        /// </summary>
        public int ExecuteByTransaction(Action<DbExceptionMessage> exceptionAction, string commandText, params DbParameter[] paras) {
            if (string.IsNullOrEmpty(commandText)) {
                throw new ArgumentNullException(nameof(commandText));
            }

            int result = 0;
            using (MyDbConnection conn = OpenConnection(key: "Transaction2")) {
                using (IDbTransaction tran = conn.DbConnection.BeginTransaction()) {
                    // 创建命令并指定命令文本
                    var cmd = conn.DbConnection.CreateCommand();
                    cmd.Transaction = tran;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = commandText;

                    cmd.Parameters.Clear();//不管参数集合中是否有参数   都先清空

                    StringBuilder sbParaValues = new StringBuilder();
                    foreach (var p in paras) {
                        cmd.Parameters.Add(p);

                        sbParaValues.AppendFormat("{0}:{1},", p.ParameterName, p.Value);
                    }

                    if (conn.DbConnection.State != ConnectionState.Open) {
                        this.LogError(MetaCodes.S1002, "Connection(Transaction2) is " + conn.DbConnection.State.ToString() + ".");

                        conn.Open();
                    }
                    try {
                        result = cmd.ExecuteNonQuery();
                        tran.Commit();

                        LogDbSql(cmd.CommandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Transaction, SqlOpType.Execute);
                    }
                    catch (System.Exception ex) {
                        exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                        LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Transaction, SqlOpType.Error);

                        this.LogError(MetaCodes.S1003, ex.ToString(), (commandText + "{" + sbParaValues.ToString() + "}"));

                        try {
                            // cmd.Transaction is the tran begun above; any exception from this
                            // Rollback is reported and logged, not thrown.
                            cmd.Transaction.Rollback();
                        }
                        catch (System.Exception ex1) {
                            exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                            this.LogError(MetaCodes.S1005, ex1.ToString());
                        }
                    }
                    finally {
                        if (AutoCloseConnection) {
                            CloseConnection(conn, false);
                        }
                        tran.Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// First row of GetDataTable's result; null when GetDataTable returns null, which happens
        /// when Fill fails or yields no table, or when the table has no rows.
        /// </summary>
        public DataRow GetDataRow(Action<DbExceptionMessage> exceptionAction, string commandText, CommandType commandType = CommandType.Text, params DbParameter[] paras) {
            DataTable dt = GetDataTable(exceptionAction, commandText, commandType, paras);

            if (dt != null && dt.Rows.Count > 0) {
                return dt.Rows[0];
            }
            else {
                return null;
            }
        }


        /// <summary>
        /// Uses the same parameter binding, open check, logging and error reporting as GetScalar;
        /// the reader is advanced to its end before the SQL is logged as executed.
        /// </summary>
        public void ReadData(Action<DbExceptionMessage> exceptionAction, string commandText, CommandType commandType = CommandType.Text, params DbParameter[] paras) {
            IDataReader reader = null;

            using (MyDbConnection conn = OpenConnection(key: "ReadData")) {
                // 创建命令，指定命令文本，并赋值参数集合
                IDbCommand cmd = conn.DbConnection.CreateCommand();
                IDbDataAdapter adapter = GetDataAdapter();
                cmd.CommandType = commandType;
                cmd.CommandText = commandText;

                cmd.Parameters.Clear();//不管参数集合中是否有参数   都先清空

                StringBuilder sbParaValues = new StringBuilder();
                foreach (var p in paras) {
                    cmd.Parameters.Add(p);

                    sbParaValues.AppendFormat("{0}:{1},", p.ParameterName, p.Value);
                }

                if (conn.DbConnection.State != ConnectionState.Open) {
                    this.LogError(MetaCodes.S1002, "Connection(ReadData) is " + conn.DbConnection.State.ToString() + ".");
                    conn.Open();
                }
                try {
                    reader = cmd.ExecuteReader(CommandBehavior.Default);
                    while (reader.Read()) {
                        for (int i = 0; i < reader.FieldCount; i++) {
                        }
                    }

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Select, SqlOpType.Execute);
                }
                catch (System.Exception ex) {
                    exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Select, SqlOpType.Error);

                    this.LogError(MetaCodes.S1012, ex.ToString());
                }
                finally {
                    if (AutoCloseConnection) {
                        CloseConnection(conn, true);
                    }
                    cmd.Dispose();
                }
            };
        }

        /// <summary>
        /// Fills a DataSet through the provider adapter and returns a copy of its first table,
        /// named after the command text. It returns null when Fill fails or yields no table. Only
        /// the first result set is kept, e.g. two SELECTs in one text return just the first.
        /// </summary>
        public DataTable GetDataTable(Action<DbExceptionMessage> exceptionAction, string commandText, CommandType commandType = CommandType.Text, params DbParameter[] paras) {
            DataTable result = null;
            DataSet ds = new DataSet();
            using (MyDbConnection conn = OpenConnection(key: "GetDataSet")) {
                // 创建命令，指定命令文本，并赋值参数集合
                IDbCommand cmd = conn.DbConnection.CreateCommand();
                IDbDataAdapter adapter = GetDataAdapter();
                cmd.CommandType = commandType;
                cmd.CommandText = commandText;

                cmd.Parameters.Clear();//不管参数集合中是否有参数   都先清空

                StringBuilder sbParaValues = new StringBuilder();
                foreach (var p in paras) {
                    cmd.Parameters.Add(p);

                    sbParaValues.AppendFormat("{0}:{1},", p.ParameterName, p.Value);
                }

                // The connection is opened before Fill runs, and a data adapter leaves an
                // already-open connection open, so closing stays with the finally block below.
                adapter.SelectCommand = cmd;
                if (conn.DbConnection.State != ConnectionState.Open) {
                    this.LogError(MetaCodes.S1002, "Connection(GetDataSet) is " + conn.DbConnection.State.ToString() + ".");
                    conn.Open();
                }
                try {
                    // 执行命令并把数据表返回给数据集
                    adapter.Fill(ds);

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Select, SqlOpType.Execute);
                }
                catch (System.Exception ex) {
                    exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Select, SqlOpType.Error);

                    this.LogError(MetaCodes.S1006, ex.ToString());
                }
                finally {
                    // Unlike the other methods, an exception from CloseConnection is caught here
                    // and logged under DisposeConnectionException.
                    try {
                        if (AutoCloseConnection) {
                            CloseConnection(conn, true);
                        }
                    }
                    catch (System.Exception ex) {
                        this.LogError(MetaCodes.DisposeConnectionException, ex.ToString());
                    }
                }
                // Fill has already buffered the rows, so copying after CloseConnection still sees
                // them; Copy also detaches the result from the local DataSet.
                if (ds.Tables.Count > 0) {
                    result = ds.Tables[0].Copy();
                }

            };
            if (result != null) {
                // The table name is the full command text, so the caller can tell which query
                // filled it.
                result.TableName = commandText;
            }
            return result;
        }

        /// <summary>
        /// Returns ExecuteScalar's value: the first column of the first row, null for no rows,
        /// DBNull.Value for a SQL NULL. It also returns null when the command fails, after the
        /// callback and logs.
        /// </summary>
        public object GetScalar(Action<DbExceptionMessage> exceptionAction, string commandText, CommandType commandType = CommandType.Text, params DbParameter[] paras) {
            object result = null;

            using (MyDbConnection conn = OpenConnection(key: "GetScalar")) {
                // 创建命令，指定命令文本 执行命令并把数据表返回给数据集
                IDbCommand cmd = conn.DbConnection.CreateCommand();
                cmd.CommandType = commandType;
                cmd.CommandText = commandText;

                cmd.Parameters.Clear();//不管参数集合中是否有参数   都先清空

                StringBuilder sbParaValues = new StringBuilder();
                foreach (var p in paras) {
                    cmd.Parameters.Add(p);

                    sbParaValues.AppendFormat("{0}:{1},", p.ParameterName, p.Value);
                }

                if (conn.DbConnection.State != ConnectionState.Open) {
                    this.LogError(MetaCodes.S1002, "Connection(GetScalar) is " + conn.DbConnection.State.ToString() + ".");

                    conn.Open();
                }
                try {
                    result = cmd.ExecuteScalar();

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Select, SqlOpType.Execute);
                }
                catch (System.Exception ex) {
                    exceptionAction?.Invoke(GetDbExceptionMessage(ex));

                    LogDbSql(commandText + "{" + sbParaValues.ToString() + "}", SqlQueryType.Select, SqlOpType.Error);

                    this.LogError(MetaCodes.S1007, ex.ToString());
                }
                finally {
                    if (AutoCloseConnection) {
                        CloseConnection(conn, true);
                    }
                    cmd.Dispose();
                }
            };

            return result;
        }

        #region SQlServer 类型 转成 BaseDataType 类型
        /// <summary>
        /// Collapses SqlDbType into a few BaseDataType groups, starting from String: e.g. TinyInt
        /// maps to Int, Money to Numeric and SmallDateTime to DateTime. Binary, Image, VarBinary,
        /// VarChar and Xml fall through their empty case and keep String, as do unlisted types such
        /// as NVarChar.
        /// </summary>
        public BaseDataType ConvertToBaseDataType(SqlDbType type) {
            BaseDataType result = BaseDataType.String;

            switch (type) {
                case SqlDbType.Bit:
                result = BaseDataType.Int;
                break;
                case SqlDbType.Char:
                result = BaseDataType.Char;
                break;
                case SqlDbType.BigInt:
                case SqlDbType.Int:
                case SqlDbType.Real:
                case SqlDbType.UniqueIdentifier:
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt:
                result = BaseDataType.Int;
                break;
                case SqlDbType.Decimal:
                case SqlDbType.Float:
                case SqlDbType.Money:
                case SqlDbType.SmallMoney:
                result = BaseDataType.Numeric;
                break;
                case SqlDbType.DateTime:
                case SqlDbType.SmallDateTime:
                case SqlDbType.Timestamp:
                result = BaseDataType.DateTime;
                break;
                case SqlDbType.Text:
                result = BaseDataType.Text;
                break;
                case SqlDbType.Binary:                //System.Byte[]  binary(50) 
                case SqlDbType.Image:                 //System.Byte[]  image 专用于其他各种图形文件存储的二进制值的数据类型。
                case SqlDbType.VarBinary:
                case SqlDbType.VarChar:
                case SqlDbType.Xml:
                break;
                default:
                result = BaseDataType.String;
                break;
            }

            return result;
        }
        #endregion


        /// <summary>
        /// Builds one DBModelProperty per column row from GetTableColumns. A row that throws is
        /// logged with the table and column name; count advances only on success, so the next good
        /// row reuses that slot and unused slots stay at the end of the array. The DataTable is
        /// disposed on every path.
        /// </summary>
        private DBModelProperty[] GetDBModelProperties(string tableName) {
            // Row errors go to the container's default log service rather than through
            // this.LogError.
            ILogService service = ServicesContainer.GetService<ILogService>(LogService.Default);

            DBModelProperty[] properties = null;
            DBModelProperty property = null;

            int count = 0;
            DataTable dt = null;

            dt = GetTableColumns(tableName);
            if (dt != null && dt.Rows.Count > 0) {
                properties = new DBModelProperty[dt.Rows.Count];
            }

            try {
                foreach (DataRow row in dt.Rows) {
                    try {
                        property = new DBModelProperty(row["NAME"].ToString().Trim(), row["ALIAS"].ToString(), null);
                        properties[count] = property;

                        property.TableName = tableName;
                        // ISNULLABLE "0" means NOT NULL; any other text, e.g. "1", leaves NotNull
                        // false.
                        property.NotNull = row["ISNULLABLE"].ToString() == "0" ? true : false;
                        property.PropertyFlag = ViewFlag.CanWrite | ViewFlag.CanRead | ViewFlag.VisbileOnList;
                        property.Caption = row["ALIAS"].ToString().Trim();
                        // XTYPE goes through the provider's ConvertToSqlDbType, then through the
                        // shared mapping above.
                        property.DataType = ConvertToBaseDataType(ConvertToSqlDbType(row["XTYPE"]));
                        // A DBNull INDEX becomes 0.
                        property.ColumnIndex = Convert.ToInt32((row["INDEX"] == System.DBNull.Value) ? 0 : row["INDEX"]);

                        // Size attributes are read only for the matching type group and only when
                        // the column table has them: DateTime takes PRECISION (DBNull gives 0),
                        // Numeric takes PREC as Length (0) and SCALE (2), Int and String take
                        // LENGTH (256), and Text takes none.
                        switch (property.DataType) {
                            case BaseDataType.DateTime: {
                                if (row.Table.Columns.Contains("PRECISION")) {
                                    property.PrecisionMS = Convert.ToInt32((row["PRECISION"] == System.DBNull.Value) ? 0 : row["PRECISION"]);
                                }
                            }
                            break;
                            case BaseDataType.Numeric: {
                                if (row.Table.Columns.Contains("PREC")) {
                                    property.Length = Convert.ToInt32((row["PREC"] == System.DBNull.Value) ? 0 : row["PREC"]);
                                }
                                if (row.Table.Columns.Contains("SCALE")) {
                                    property.Scale = Convert.ToInt32((row["SCALE"] == System.DBNull.Value) ? 2 : row["SCALE"]);
                                }
                            }
                            break;
                            case BaseDataType.Int:
                            case BaseDataType.String: {
                                if (row.Table.Columns.Contains("LENGTH")) {
                                    property.Length = Convert.ToInt32(row["LENGTH"] == System.DBNull.Value ? 256 : row["LENGTH"]);
                                }
                            }
                            break;
                            case BaseDataType.Text:
                            break;
                        }

                        count++;
                    }
                    catch (System.Exception ex) {
                        service.Error(MetaCodes.S1101, tableName, row["NAME"].ToString().Trim(), ex.ToString());
                    }
                }
            }
            finally {
                if (!ReferenceEquals(dt, null)) {
                    dt.Dispose();
                }
            }

            return properties;
        }

        /// <summary>
        /// Looks the table up through GetTables and builds its model from the first row, with KEY
        /// as the id field and empty title and key fields. Returns null when the table is not
        /// found; an empty name throws first.
        /// </summary>
        private DBModel GetDBModel(string tableName, string baseClass = null) {
            DBModel dbModel = null;

            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException(nameof(tableName));
            }

            DataTable dt = GetTables(tableName);
            if (dt != null && dt.Rows.Count > 0) {
                dbModel = new DBModel(
                    alias: dt.Rows[0]["ALIAS"] == null ? "" : dt.Rows[0]["ALIAS"].ToString(), //alias一定有，但为了省事，空字符依然可用
                    name: tableName,
                    titleField: "",
                    idField: dt.Rows[0]["KEY"].ToString(),
                    keyField: "",
                    baseClass: baseClass,
                    objectType: dt.Rows[0]["IS_VIEW"].ToString() == "1" ? DbObjectType.View : DbObjectType.Table
                    );
            }

            return dbModel;
        }

        /// <summary>
        /// Builds a model from values the caller already read from a GetTables row, with an empty
        /// title field.
        /// </summary>
        private DBModel GetDBModel(string alias, string tableName, string idField, string keyField,
            string baseClass = null, DbObjectType objectType = DbObjectType.Table) {

            DBModel dbModel = new DBModel(alias: alias, name: tableName, titleField: "",
                idField: idField, keyField: keyField, baseClass: baseClass, objectType: objectType);

            return dbModel;
        }

        #region GetDbTableSchemas

        /// <summary>
        /// With no names, builds a schema for every GetTables row, using KEY as the id field; with
        /// names, looks each up separately and skips names GetTables does not return. Each table
        /// needs its own GetTableColumns call, so N tables cost N+1 queries without names and 2N
        /// with them.
        /// </summary>
        public TableSchema[] GetDbTableSchemas(params string[] tableNames) {
            List<TableSchema> tableSchemas = new List<TableSchema>();
            TableSchema tableSchema = null;
            DBModelProperty[] properties = null;

            if (tableNames == null || tableNames.Length == 0) {
                DataTable dt = GetTables();
                foreach (DataRow dr in dt.Rows) {
                    var model = GetDBModel(dr["ALIAS"].ToString(), dr["NAME"].ToString(), dr["KEY"].ToString(), "",
                        null, dr["IS_VIEW"].ToString() == "1" ? DbObjectType.View : DbObjectType.Table);
                    properties = GetDBModelProperties(dr["NAME"].ToString());
                    tableSchema = new TableSchema(model, null, null, null, properties);

                    tableSchemas.Add(tableSchema);
                }
            }
            else {
                foreach (string tableName in tableNames) {
                    DBModel dbModel = GetDBModel(tableName);
                    if (dbModel != null) {
                        properties = GetDBModelProperties(tableName);
                        tableSchema = new TableSchema(dbModel, null, null, null, properties);

                        tableSchemas.Add(tableSchema);
                    }
                }
            }
            return tableSchemas.ToArray();
        }

        #endregion

        #region GetDbClassSchemas

        /// <summary>
        /// Unlike GetDbTableSchemas, uses ID as the id field and KEY as the key field, and reads
        /// the table list once even when names are given. With containFields false the schemas have
        /// no properties.
        /// </summary>
        public ClassSchema[] GetDbClassSchemas(string baseClass, bool containFields = true, params string[] tableNames) {
            List<ClassSchema> classSchemas = new List<ClassSchema>();
            ClassSchema classSchema = null;

            if (tableNames == null || tableNames.Length == 0) {
                DataTable dt = GetTables();
                foreach (DataRow dr in dt.Rows) {
                    classSchema = new ClassSchema(
                        GetDBModel(dr["ALIAS"].ToString(), dr["NAME"].ToString(), dr["ID"].ToString(), dr["KEY"].ToString(), baseClass,
                            dr["IS_VIEW"].ToString()=="1"? DbObjectType.View: DbObjectType.Table), Array.Empty<IModelProperty>());

                    if (containFields) {
                        classSchema.AddProperties(properties: GetDBModelProperties(dr["NAME"].ToString()));
                    }
                    classSchemas.Add(classSchema);
                }
            }
            else {
                DataTable dt = GetTables();
                foreach (string tableName in tableNames) {
                    // DataTable.Select with LIKE treats % and * as wildcards and only the first
                    // match is used, e.g. "ORD%" picks whichever matching row comes first.
                    DataRow[] drs = dt.Select("NAME like '" + tableName + "'");

                    if (drs != null && drs.Length > 0) {
                        var dr = drs[0];
                        classSchema = new ClassSchema(
                            GetDBModel(dr["ALIAS"].ToString(), dr["NAME"].ToString(), dr["ID"].ToString(), dr["KEY"].ToString(), baseClass,
                                dr["IS_VIEW"].ToString()=="1"? DbObjectType.View: DbObjectType.Table), Array.Empty<IModelProperty>());
                        if (containFields) {
                            classSchema.AddProperties(properties: GetDBModelProperties(tableName));
                        }
                        classSchemas.Add(classSchema);
                    }
                }
            }

            return classSchemas.ToArray();
        }
        #endregion

        //ITableField modelTableField 是 模型定义字段  ITableField dbTableField 是数据库查到的字段信息
        public virtual bool CheckTableField(ITableField modelTableField, ITableField dbTableField) {
            // VARCHAR 类型 字段长度不对 需要修改
            if (modelTableField.DataType == BaseDataType.String) {
                // Returns false as soon as the database column does not fit the model. For String
                // and Int only a shorter database length fails: model 50 with db 100 passes, model
                // 100 with db 50 fails. Numeric needs exactly equal precision and scale, DateTime
                // exactly equal PrecisionMS, and other types pass.
                if (dbTableField.Length < modelTableField.Length) {
                    return false;
                }
            }
            // Number 类型  字段长度不对 需要修改
            if (modelTableField.DataType == BaseDataType.Int) {
                if (dbTableField.Length < modelTableField.Length) {
                    return false;
                }
            }
            // Decimal 类型 
            if (modelTableField.DataType == BaseDataType.Numeric) {
                //Prec和 scale 不相同  需要修改
                if (dbTableField.Length != modelTableField.Length || dbTableField.Scale != modelTableField.Scale) {
                    return false;
                }
            }
            // DateTime 类型
            if (modelTableField.DataType == BaseDataType.DateTime) {
                // 时间精度不相同 需要修改
                if (dbTableField.PrecisionMS != modelTableField.PrecisionMS) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Does nothing when Logger is null; otherwise wraps one DbSql entry in a
        /// BeginCapture/CommitCapture pair with an empty name. start and end stay 0 because no
        /// caller in this class times its commands.
        /// </summary>
        public void LogDbSql(string sql, SqlQueryType sqlType, SqlOpType opType, long start = 0, long end = 0) {

            if (Logger == null) {
                return;
            }

            Logger.BeginCapture("");
            Logger.DbSql(sql, sqlType, opType, start, end);
            Logger.CommitCapture();
        }

        public void Dispose() {
        }

        #region ExecuteAt
        /// <summary>
        /// drop is false in all three shorter overloads; this one passes enable and selfDestruct
        /// through.
        /// </summary>
        public int ExecuteAt(string key, ITimerSchedule schedule, bool enable, bool selfDestruct, params string[] commandTextList)
        {
            return ExecuteAt(key, schedule, false, enable, selfDestruct, commandTextList);
        }

        /// <summary>
        /// Also defaults enable to true.
        /// </summary>
        public int ExecuteAt(string key, ITimerSchedule schedule, bool selfDestruct, params string[] commandTextList)
        {
            return ExecuteAt(key, schedule, false, true, selfDestruct, commandTextList);
        }

        /// <summary>
        /// Defaults enable and selfDestruct to true.
        /// </summary>
        public int ExecuteAt(string key, ITimerSchedule schedule, params string[] commandTextList)
        {
            return ExecuteAt(key, schedule, false, true, true, commandTextList);
        }
        #endregion

        /// <summary>
        /// Only the "Unknown column ... in 'field list'" message (MariaDB: "in 'SELECT'") is classified as ColumnNotExists.
        /// The pattern is anchored, so any other wording falls back to Unknown.
        /// </summary>
        private DbExceptionMessage GetDbExceptionMessage(System.Exception exception) {
            // \w+ admits only letters, digits and underscores, so "Unknown column 'total' in
            // 'field list'" matches. A qualified name such as 'o.total' or any extra text does
            // not, and is reported as Unknown.
            if (Regex.IsMatch(exception.Message, @"^Unknown column '\w+' in '(field list|SELECT)'$"))
            {
                return new DbExceptionMessage(DbExceptionType.ColumnNotExists, exception.Message);
            }
            else
            {
                return new DbExceptionMessage(DbExceptionType.Unknown, exception.Message);
            }
        }
    }
}
