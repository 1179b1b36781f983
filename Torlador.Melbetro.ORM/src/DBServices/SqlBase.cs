/*
 * Accumulates the pieces of one SQL statement in protected string builders and flags, then
 * BuildSql assembles them into select, scalar, insert, update or delete text according to
 * _sql_type. The four abstract methods supply the top and limit fragments that are placed around
 * select and delete statements. The source is either a table name, trimmed on construction, or a
 * SqlView whose own SQL becomes a derived table or an extra update target. Parameters gather in
 * _params and are handed out by GetParameters, each built statement is sent to the log service,
 * and Clear and Reset empty the state between statements to different depths.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.DBServices
{
    public abstract class SqlBase : BaseService
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName
        {
            get { return _table_name; }
            protected set { _table_name = value; }
        }

        /// <summary>
        /// 是否使用联表查询
        /// </summary>
        protected bool IsJoin { get; set; }

        /// <summary>
        /// 使用自动ID别名
        /// </summary>
        protected string _auto_name = "";

        /// <summary>
        /// Empty until the string constructor or the TableName setter assigns it; BuildSql uses it
        /// for every statement type, and for selects only when _view is null.
        /// </summary>
        private string _table_name = "";

        /// <summary>
        /// 参数
        /// </summary>
        protected List<DbParameter> _params = new List<DbParameter>();

        /// <summary>
        /// Conditions for select, update and delete; in an update it takes precedence over
        /// _whereExists.
        /// </summary>
        protected WhereClauseBuilder _where = new WhereClauseBuilder();
        /// <summary>
        /// Used only by updates, and only while _where is empty, where it becomes a where exists
        /// subquery against the same table.
        /// </summary>
        protected WhereClauseBuilder _whereExists = new WhereClauseBuilder();
        /// <summary>
        /// Used only by inserts: when non-empty the insert turns into an insert-select guarded by
        /// where not exists.
        /// </summary>
        protected WhereClauseBuilder _whereNotExists = new WhereClauseBuilder();
        /// <summary>
        /// All fragment builders hold comma-joined pieces; BuildSql trims leading and trailing
        /// commas, so appending "a," then "b," yields "a,b".
        /// </summary>
        protected StringBuilder _group = new StringBuilder();

        protected StringBuilder _order = new StringBuilder();

        protected StringBuilder _select = new StringBuilder();

        /// <summary>
        /// Field names and values are kept in two builders and must be appended in the same order,
        /// because BuildSql places them side by side.
        /// </summary>
        protected StringBuilder _insert_fields = new StringBuilder();
        protected StringBuilder _insert_values = new StringBuilder();

        /// <summary>
        /// Set clauses for an update; when it is empty after trimming commas, the update case
        /// appends nothing at all.
        /// </summary>
        protected StringBuilder _update = new StringBuilder();

        /// <summary>
        /// 是否自动ID
        /// </summary>
        protected bool _auto_id;

        /// <summary>
        /// 视图
        /// </summary>
        protected SqlView _view;
        /// <summary>
        /// Sql语句类型
        /// </summary>
        protected SqlQueryType _sql_type;


        /// <summary>
        /// 是否是分页查询
        /// </summary>
        protected bool _is_pagging;

        /// <summary>
        /// 分页查询，页索引
        /// </summary>
        protected int _page_index = -1;
        /// <summary>
        /// 分页查询，每页条数
        /// </summary>
        protected int _page_size = -1;
        /// <summary>
        /// 是否Limit查询
        /// </summary>
        protected bool _is_limit;
        /// <summary>
        /// Limit查询，返回结果集的长度
        /// </summary>
        protected int _limit_length = -1;
        /// <summary>
        /// Limit查询，偏移量
        /// </summary>
        protected int _limit_offset = -1;

        /// <summary>
        /// 获取查询语句的Top部分
        /// </summary>
        /// <returns>Sql片段</returns>
        protected abstract string GetSelectTopString();

        /// <summary>
        /// 获取查询语句的Limit部分
        /// </summary>
        /// <returns>Sql片段</returns>
        protected abstract string GetSelectLimitString();

        /// <summary>
        /// 获取删除语句的Top部分
        /// </summary>
        /// <returns>Sql片段</returns>
        protected abstract string GetDeleteTopString();

        /// <summary>
        /// 获取删除语句的Limit部分
        /// </summary>
        /// <returns>Sql片段</returns>
        protected abstract string GetDeleteLimitString();

        /// <summary>
        /// SqlBase构造函数
        /// </summary>
        protected SqlBase() : base(false)
        {
        }
        /// <summary>
        /// SqlBase构造函数
        /// </summary>
        /// <param name="tableName">表名</param>
        public SqlBase(string tableName) : base(false)
        {
            // Rejects null, empty and whitespace-only names; the stored name is trimmed, so "
            // orders " becomes "orders".
            if (string.IsNullOrWhiteSpace(tableName) || string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName", "构造函数参数tableName不允许为空。");
            }
            _table_name = tableName.Trim();
        }

        private bool CheckTable()
        {
            return true;
        }

        /// <summary>
        /// SqlBase构造函数
        /// </summary>
        /// <param name="view">视图</param>
        public SqlBase(SqlView view) : base(false)
        {
            // With this constructor _table_name stays empty until TableName is set, while the view
            // serves as the select source and as an extra update target.
            if (view == null)
            {
                throw new ArgumentNullException("view", "SqlView构造函数参数view不允许为null。");
            }
            _view = view;
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns>数据库参数集合</returns>
        internal DbParameter[] GetParameters()
        {
            // List.ToArray returns a snapshot, so parameters added or cleared afterwards do not
            // change an array already handed out.
            return this._params.ToArray();
        }

        /// <summary>
        /// 构建Sql语句
        /// </summary>
        /// <param name="isSub">是否子查询</param>
        /// <returns>Sql语句</returns>
        internal virtual string BuildSql(bool isSub = false)
        {
            if (!CheckTable())
                throw new System.Exception("用户未被授权对数据表[" + _table_name + "]的操作。");

            var sb = new StringBuilder();
            try
            {
                // Select and Scalar share one layout; any other value, including None after Clear
                // or Reset, reaches default and leaves the builder empty, so an empty string is
                // returned.
                switch (_sql_type)
                {
                    case SqlQueryType.Select:
                    case SqlQueryType.Scalar:
                        {
                            sb.Append(" select ");

                            // With _is_limit both the top fragment here and the limit fragment
                            // after order by are appended; each dialect decides what text each one
                            // contributes.
                            if (_is_limit)
                                sb.Append(GetSelectTopString());

                            // Adds a generated row-number column ahead of the selected columns,
                            // e.g. _auto_name "rn" and _select "a,b," give "Row_Number() over (
                            // order by getdate() ) AS rn, a,b".
                            if (_auto_id)
                                sb.AppendFormat(" Row_Number() over ( order by getdate() ) AS {0}, ", _auto_name);

                            sb.Append(_select.ToString().Trim(','));
                            sb.Append(" from ");

                            if (_view == null)
                            {
                                sb.Append(this._table_name);
                            }
                            else
                            {
                                // The view's SQL becomes a parenthesised derived table followed by
                                // an alias from StringHelper.GetRandomString with length 2,
                                // produced anew on every build and separate from _view.Alias.
                                sb.Append(" ( ");

                                sb.Append(_view.BuildSql());

                                sb.Append(" ) ");
                                sb.Append(StringHelper.GetRandomString(2, false, true, false, false, ""));
                            }

                            // The where keyword is written only when conditions exist, so an empty
                            // _where selects every row.
                            if (_where.Length > 0)
                                sb.Append(" where " + _where.ToString().Trim(','));

                            if (_group.Length > 0)
                            {
                                sb.Append(" group by ");
                                sb.Append(_group.ToString().Trim(','));
                            }

                            if (_order.Length > 0)
                            {
                                sb.Append(" order by ");
                                sb.Append(_order.ToString().Trim(','));
                            }

                            if (_is_limit)
                                sb.Append(GetSelectLimitString());

                            break;
                        }
                    case SqlQueryType.Insert:
                        // E.g. table t, fields "a,b", values "1,2" and condition "a=1" give
                        // "insert into t (a,b) select 1,2  where not exists(select 1 from t where
                        // a=1)".
                        if (_whereNotExists.Length > 0)
                        {
                            sb.AppendFormat("insert into {0} ({1}) select {2} ", _table_name, _insert_fields.ToString().Trim(','), _insert_values.ToString().Trim(','));
                            sb.AppendFormat(" where not exists(select 1 from {0} where {1})", _table_name, _whereNotExists.ToString().Trim(','));
                        }
                        else
                        {
                            // Without a not-exists guard a plain insert is built, e.g. "insert
                            // into t (a,b) values (1,2)".
                            sb.AppendFormat("insert into {0} ({1}) values ({2})", _table_name, _insert_fields.ToString().Trim(','), _insert_values.ToString().Trim(','));
                        }
                        break;
                    case SqlQueryType.Update:
                        {
                            var setterString = _update.ToString().Trim(',');
                            if (setterString.Length > 0)
                            {
                                if (_view == null)
                                {
                                    sb.AppendFormat("update {0} set {1} ", _table_name, setterString);
                                }
                                else
                                {
                                    // With a view the update names both the table and the view's
                                    // derived table under the view's own alias, so set clauses and
                                    // conditions can refer to either.
                                    sb.AppendFormat("update {0},({1}) {2} set {3} ", _table_name, _view.BuildSql(), _view.Alias, setterString);
                                }

                                if (_where.Length > 0)
                                    sb.Append(" where " + _where.ToString().Trim(','));
                                // The exists form is chosen only when _where is empty; if both are
                                // set, _whereExists is ignored.
                                if (_where.Length == 0 && _whereExists.Length > 0)
                                    sb.AppendFormat(" where exists(select 1 from {0} where {1})", _table_name, _whereExists.ToString().Trim(','));
                            }
                            break;
                        }
                    case SqlQueryType.Delete:
                        {
                            // The delete layout puts the top fragment right after delete and the
                            // limit fragment after the where clause.
                            sb.Append("delete ");

                            if (_is_limit)
                                sb.Append(GetDeleteTopString());

                            sb.AppendFormat(" from {0}", _table_name);

                            if (_where.Length > 0)
                            {
                                sb.Append(" where ");
                                sb.Append(_where.ToString().Trim(','));
                            }

                            if (_is_limit)
                                sb.Append(GetDeleteLimitString());

                            break;
                        }
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while building discards the partial text and is reported through
                // ExceptionHook with MetaCodes.BuildSqlError; once that call returns, the empty
                // builder is logged and returned.
                sb.Clear();

                new ExceptionHook<MetaCodes>(MetaCodes.BuildSqlError, ex.ToString()).Submit(OperationType.CommitAndError, LogSource.System);
            }

            // The terminating semicolon is added only for top-level, non-empty statements, so
            // sub-query text can be embedded inside another statement.
            if (!isSub && sb.Length > 0)
                sb.Append(";");

            // Every call is logged, including sub-queries and empty results, with start and end
            // left at 0.
            LogDbSql(sb.ToString(), _sql_type);

            return sb.ToString();
        }

        /// <summary>
        /// 记录数据库语句日志
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="sqlType">sql类型</param>
        /// <param name="start">开始时间</param>
        /// <param name="end">结束时间</param>
        protected void LogDbSql(string sql, SqlQueryType sqlType, long start = 0, long end = 0)
        {
            // Asks GetService for the log service, passing LogService.Default, then wraps the
            // single DbSql record in a BeginCapture and CommitCapture pair tagged as an Execute
            // operation.
            var logger = GetService<Torlador.Melbetro.Log.ILogService>(Torlador.Melbetro.Log.LogService.Default);
            logger.BeginCapture("");
            logger.DbSql(sql, sqlType, Torlador.Melbetro.Log.SqlOpType.Execute, start, end);
            logger.CommitCapture();
        }

        /// <summary>
        /// 清除状态
        /// </summary>
        protected void Clear()
        {
            // Clear returns all per-statement state to its initial values, including every where
            // builder and _params, but keeps the table name, the view, _auto_id and _auto_name.
            _sql_type = SqlQueryType.None;
            _is_limit = false;
            _limit_length = -1;
            _limit_offset = -1;
            _is_pagging = false;
            _page_index = -1;
            _page_size = -1;
            this._where.Clear();
            this._whereExists.Clear();
            this._whereNotExists.Clear();
            this._select.Clear();
            this._update.Clear();
            this._insert_fields.Clear();
            this._insert_values.Clear();
            this._group.Clear();
            this._order.Clear();
            this._params.Clear();
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        protected void Reset()
        {
            // Reset does not touch _whereExists, _whereNotExists, _auto_id or the view, and Clear
            // does not touch _auto_id or the view, so these carry over into the next statement.
            _sql_type = SqlQueryType.None;
            // Unlike Clear, Reset keeps _where and _params, so the next statement built reuses the
            // same conditions and parameter values.
            _is_limit = false;
            _limit_length = -1;
            _limit_offset = -1;
            _is_pagging = false;
            _page_index = -1;
            _page_size = -1;
            this._select.Clear();
            this._update.Clear();
            this._insert_fields.Clear();
            this._insert_values.Clear();
            this._group.Clear();
            this._order.Clear();
        }
    }
}
