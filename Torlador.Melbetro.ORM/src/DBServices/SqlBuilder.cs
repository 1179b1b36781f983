/*
 * Creates SqlQuerier and SqlView objects bound to one database service, table-name prefix,
 * parameter mode and exception callback, and queues commands for a transaction that is sent in one
 * call. A transaction is tracked by the parity of a counter: BeginTransaction makes it odd,
 * CancelTransaction or CommitTransaction make it even again, and the queued SqlCommands reach
 * DbService.ExecuteByTransaction only on commit. Each querier gets this builder as Owner and
 * copies the transaction flag at creation. The service declares the Sington life scope, and the
 * counter and queue are fields of the instance.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 构造器封装
    /// </summary>
    public sealed class SqlBuilder : BaseService
    {
        /// <summary>
        /// Odd means a transaction is open, e.g. 0 after construction, 1 after BeginTransaction, 2
        /// after CommitTransaction; calling BeginTransaction again while it is 1 leaves it at 1.
        /// </summary>
        private int _transaction = 0;
        /// <summary>
        /// May be null; it is stored as given and passed unchanged to every querier and to
        /// ExecuteByTransaction on commit.
        /// </summary>
        private Action<DbExceptionMessage> _exceptionAction;

        /// <summary>
        /// 服务生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        /// <summary>
        /// 监控信息
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        /// <summary>
        /// 表名前缀
        /// </summary>
        public string TableNamePrefix { get; private set; }

        /// <summary>
        /// 数据服务
        /// </summary>
        public IDatabaseService DbService { get; private set; }

        /// <summary>
        /// 是否事务状态
        /// </summary>
        public bool IsTransaction => _transaction % 2 == 1;

        /// <summary>
        /// 是否使用参数
        /// </summary>
        public bool UsingParameter { get; private set; }

        /// <summary>
        /// Commands waiting for commit; it is cleared by BeginTransaction, by CancelTransaction and
        /// after every commit attempt that reaches the service.
        /// </summary>
        private List<SqlCommand> _trans_command_list = new List<SqlCommand>();

        /// <summary>
        /// SqlBuilder构造函数
        /// </summary>
        /// <param name="dbService">数据库服务</param>
        /// <param name="tableNamePrefix">表名前缀</param>
        /// <param name="usingParameter">是否使用参数化</param>
        /// <param name="exceptionAction">异常处理委托</param>
        /// <param name="isDebug">开启调试信息</param>
        public SqlBuilder(IDatabaseService dbService, string tableNamePrefix, bool usingParameter, Action<DbExceptionMessage> exceptionAction, bool isDebug = false) : base(isDebug)
        {
            if (dbService == null)
            {
                throw new ArgumentNullException("dbService", "SqlBuilder构造函数参数dbService不允许为空。");
            }
            this.DbService = dbService;
            // A null or whitespace prefix becomes empty, otherwise it is trimmed, e.g. " t_ "
            // becomes "t_".
            this.TableNamePrefix = string.IsNullOrWhiteSpace(tableNamePrefix) ? "" : tableNamePrefix.Trim();
            this.UsingParameter = usingParameter;
            _exceptionAction = exceptionAction;
        }

        internal void ExecuteByTransaction(string commandText, params DbParameter[] paras)
        {
            // Only appends to the queue without checking IsTransaction; anything queued while no
            // transaction is open is discarded by the next BeginTransaction.
            _trans_command_list.Add(new SqlCommand(commandText, paras));
        }

        /// <summary>
        /// 创建SQL视图
        /// </summary>
        /// <param name="querier">SQL查询器</param>
        /// <param name="alias">别名</param>
        /// <returns>SQL视图对象</returns>
        internal SqlView View(SqlQuerier querier, string alias)
        {
            // IsNullOrEmpty lets a whitespace-only alias through, and the querier itself is not
            // checked here.
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            return new SqlView(querier, alias);
        }

        /// <summary>
        /// 创建SQL视图
        /// </summary>
        /// <param name="querier">SQL查询器</param>
        /// <param name="alias">别名</param>
        /// <returns>SQL视图对象</returns>
        internal SqlView<T> View<T>(SqlQuerier querier, string alias) where T : IOperation, new()
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            return new SqlView<T>(querier, alias);
        }

        /// <summary>
        /// 创建SQL构造器
        /// </summary>
        /// <param name="view">SQL视图</param>
        /// <param name="paramsPrefix">参数前缀</param>
        /// <returns>SQL构造器对象SqlQuerier</returns>
        internal SqlQuerier Table(SqlView view, string paramsPrefix = "")
        {
            // The table-name prefix does not apply to views, and Transaction records IsTransaction
            // now, so a querier created before BeginTransaction keeps false.
            return new SqlQuerier(DbService, view, UsingParameter, paramsPrefix, _exceptionAction) { Owner = this, Transaction = IsTransaction };
        }

        /// <summary>
        /// 创建SQL构造器
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="paramsPrefix">参数前缀</param>
        /// <returns>SQL构造器对象SqlQuerier</returns>
        internal SqlQuerier Table(string tableName, string tableNameSuffix = "", string paramsPrefix = "")
        {
            // The table name is prefix, name and trimmed suffix, e.g. prefix "t_", name "user" and
            // suffix " _01 " give "t_user_01"; the name itself is neither trimmed nor checked
            // here.
            return new SqlQuerier(DbService, TableNamePrefix + tableName + (string.IsNullOrEmpty(tableNameSuffix) ? "" : tableNameSuffix.Trim()), UsingParameter, paramsPrefix, _exceptionAction)
            {
                Owner = this,
                Transaction = IsTransaction
            };
        }

        /// <summary>
        /// 创建SQL构造器
        /// </summary>
        /// <param name="type">表名</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="paramsPrefix">参数前缀</param>
        /// <returns>SQL构造器对象SqlQuerier</returns>
        internal SqlQuerier Table(Type type, string tableNameSuffix = "", string paramsPrefix = "")
        {
            // The name comes from the type's metadata via MyType.GetType cast to ITypeOperation,
            // then gets the same prefix and suffix as the string overload.
            var tableName = ((ITypeOperation)ORM.MyType.GetType(type, false)).GetTableName();

            return new SqlQuerier(DbService, TableNamePrefix + tableName + (string.IsNullOrEmpty(tableNameSuffix) ? "" : tableNameSuffix.Trim()), UsingParameter, paramsPrefix, _exceptionAction)
            {
                Owner = this,
                Transaction = IsTransaction
            };
        }

        /// <summary>
        /// 创建SQL构造器
        /// </summary>
        /// <typeparam name="TModel">模型</typeparam>
        /// <param name="obfuscateType">表名称呼类型</param>
        /// <param name="tableNameSuffix">表名后缀</param>
        /// <param name="paramsPrefix">参数前缀</param>
        /// <returns>SQL构造器对象SqlQuerier</returns>
        internal SqlQuerier Table<TModel>(NameObfuscateType obfuscateType, string tableNameSuffix = "", string paramsPrefix = "")
        {
            // Resolves the table name from TModel the same way as the Type overload and composes
            // it with the prefix and suffix in the same way.
            var tableName = ((ITypeOperation)ORM.MyType.GetType(typeof(TModel), false)).GetTableName();

            return new SqlQuerier(DbService, TableNamePrefix + tableName + (string.IsNullOrEmpty(tableNameSuffix) ? "" : tableNameSuffix.Trim()), UsingParameter, paramsPrefix, _exceptionAction)
            {
                Owner = this,
                Transaction = IsTransaction
            };
        }

        /// <summary>
        /// 启动事务
        /// </summary>
        public void BeginTransaction()
        {
            // Begin while a transaction is already open does nothing and keeps the commands queued
            // so far.
            if (!IsTransaction)
            {
                this._transaction++;
                this._trans_command_list.Clear();
            }
        }

        /// <summary>
        /// 取消事务
        /// </summary>
        public void CancelTransaction()
        {
            // Cancel outside a transaction does nothing; inside one it drops every queued command
            // without touching the database.
            if (IsTransaction)
            {
                this._transaction++;
                this._trans_command_list.Clear();
            }
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public int CommitTransaction()
        {
            var logger = GetService<Log.ILogService>(null);
            // Throws when the counter is even, which covers never having begun, a cancelled
            // transaction and a second commit.
            if (!IsTransaction)
            {
                throw new System.Exception("在调用CommitTransaction方法前，未调用BeginTransaction方法或调用了CancelTransaction方法。");
            }
            // An empty queue returns 0 and ends the transaction.
            if (this._trans_command_list.Count == 0)
            {
                this._transaction++;
                return 0;
            }

            var result = 0;
            // The queue is copied before execution so the service receives a fixed array even
            // though the finally block clears the list.
            var sqlCommands = this._trans_command_list.ToArray();
            try
            {
                result = DbService.ExecuteByTransaction(_exceptionAction, sqlCommands);
            }
            catch (System.Exception ex)
            {
                // Errors are logged; they are rethrown where the database service's
                // ErrorDefaultOperation is Throw, otherwise the result stays 0.
                logger.Error(Core.MetaCodes.S1004, ex.ToString());
                if (DbService.ErrorDefaultOperation == Exception.OperationType.Throw)
                {
                    throw;
                }
            }
            finally
            {
                // The finally block also runs when the exception is rethrown, so a failed commit
                // still closes the transaction and empties the queue.
                if (IsTransaction)
                {
                    this._transaction++;
                    this._trans_command_list.Clear();
                }
            }

            // The result is what DbService.ExecuteByTransaction returned, or 0 when the exception
            // was logged and not rethrown.
            return result;
        }
    }
}
