/*
 * Collects the pieces of a reporting SELECT into protected fields through chained calls that each
 * return the service itself. These pieces are projected columns, GROUP BY keys, sort conditions,
 * one where expression, one IN and one NOT IN subquery view, an optional two-view join and paging.
 * Execute hands all of them to a SQL builder created by the session, runs it and returns a
 * DataTable. View builds the same query without running it and wraps it as a SqlView for use as a
 * subquery or join side. Both end with Reset, which clears the per-query lists and filters but
 * keeps the table name, suffix, join settings and paging, so those carry into the next query on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.Extensions;

namespace Torlador.Melbetro.ORM
{
    using Exception = System.Exception;
    /// <summary>
    /// 统计 服务
    /// </summary>
    internal class DBReportService : BaseService, IDBReportService
    {
        /// <summary>
        /// Reports the Sington lifetime scope to BaseService; because the query pieces below are
        /// instance fields, every call on one instance works on the same pending query.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public IDBSession DbSession { get; private set; }

        /// <summary>
        /// Table the query reads from; a subclass constructor sets it, Join replaces it with the
        /// join alias, and Reset leaves it unchanged.
        /// </summary>
        protected string _table_name;

        /// <summary>
        /// Projection entries held as finished SQL text in call order; every Select, GroupBy and
        /// aggregate overload appends here, so the result's column order follows the order of
        /// calls.
        /// </summary>
        protected List<string> _select_fields = new List<string>();

        /// <summary>
        /// GROUP BY keys, already formatted by the methods that add them.
        /// </summary>
        protected List<string> _groupby_fields = new List<string>();

        protected List<SortCondition> _sort_list = new List<SortCondition>();

        /// <summary>
        /// Single where expression; the typed Where in the subclass refuses a second one until
        /// Reset clears it.
        /// </summary>
        protected IExpression _where_expression;

        /// <summary>
        /// IN subquery view; Execute emits the clause only when _where_in_field is also set, and
        /// the NOT IN pair below works the same way.
        /// </summary>
        protected SqlView _where_in_view;

        protected SqlView _where_notin_view;

        protected string _where_in_field;

        protected string _where_notin_field;

		/// <summary>
		/// Suffix handed to the builder's Table call together with the table name; empty unless a
		/// subclass constructor supplies one, and kept through Reset.
		/// </summary>
		protected string _table_name_suffix = "";

		#region 是否多表

		/// <summary>
		/// 多表连接 JOIN
		/// </summary>
		public bool IsJoin
        {
            get
            {
                // A join is emitted only when Join has set both views and On has set both field
                // names; calling Join alone still renames the table to the alias but leaves the
                // query unjoined.
                return LeftView != null && RightView != null && !string.IsNullOrEmpty(leftFieldName) && !string.IsNullOrEmpty(rightFieldName);
            }
        }
        /// <summary>
        /// 多表连接时 左表
        /// </summary>
        public SqlView LeftView { get; private set; }

        /// <summary>
        /// 多表连接时 右表
        /// </summary>
        public SqlView RightView { get; private set; }

        /// <summary>
        /// 多表连接类型
        /// </summary>
        public JoinType JoinType { get; private set; }

        /// <summary>
        /// 多表依赖字段
        /// </summary>
        private string leftFieldName = "";
        /// <summary>
        /// 多表依赖右表字段
        /// </summary>
        private string rightFieldName = "";
        /// <summary>
        /// 多表依赖字段运算符
        /// </summary>
        private OperatorType operatorType = OperatorType.Equal;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="dbSession"></param>
		public DBReportService(IDBSession dbSession)
            : base(false)
        {
            // Every builder, name formatting and execution goes through this session, so it is
            // required from the start.
            if (dbSession == null)
            {
                throw new ArgumentNullException("dbSession");
            }
            this.DbSession = dbSession;
        }
		#endregion

		#region IDBReportService 接口

		#region Select

		/// <summary>
		/// 设置投影表达式
		/// </summary>
		/// <param name="fields">投影字段</param>
		/// <returns></returns>
		public IDBReportService Select(params ITableField[] fields)
        {
            // Each column name is formatted by the session's DbService; a null result becomes ""
            // so the string overload skips it rather than storing null.
            return Select(fields.Select(p => DbSession.DbService.GetFormatName(p.ColumnName) ?? "").ToArray());
        }
        /// <summary>
        /// 设置投影表达式
        /// </summary>
        /// <param name="filedExptessions">投影表达式（字段/表达式）</param>
        /// <returns></returns>
        public IDBReportService Select(params string[] filedExptessions)
        {
            foreach (var item in filedExptessions)
            {
                // Null or empty entries are dropped, so an empty array leaves the projection
                // unchanged.
                if (!string.IsNullOrEmpty(item))
                {
                    _select_fields.Add(item);
                }
            }
            return this;
        }
        /// <summary>
        /// 设置投影表达式
        /// </summary>
        /// <param name="filedExptession">投影表达式（字段/表达式）</param>
        /// <param name="alias">字段别名</param>
        /// <returns></returns>
        public IDBReportService Select(string filedExptession, string alias, bool distinct = false)
        {
            if (!string.IsNullOrEmpty(filedExptession))
            {
                var fileds = DbSession.DbService.GetFormatName(filedExptession);
                // Example: if GetFormatName turns "price" into F, Select("price", "p", true) adds
                // DISTINCT F as 'p'; with an empty alias only DISTINCT F is added.
                _select_fields.Add((distinct ? "DISTINCT " : "") + (string.IsNullOrEmpty(alias) ? fileds : fileds + " as '" + alias + "'"));
            }
            return this;
        }

        #endregion

        #region Join

        /// <summary>
        /// 联合视图
        /// </summary>
        /// <param name="left">左表</param>
        /// <param name="type">联合方式</param>
        /// <param name="right">右表</param>
        /// <param name="alias">别名</param>
        /// <returns></returns>
        public IDBReportService Join(SqlView left, JoinType type, SqlView right, string alias)
        {
            // Only records the views, the type and the alias used as table name; nothing is joined
            // until On supplies both field names (see IsJoin).
            LeftView = left;
            RightView = right;
            JoinType = type;
            _table_name = alias;
            return this;
        }

        /// <summary>
        /// 联合视图条件
        /// </summary>
        /// <param name="leftField">左表条件字段</param>
        /// <param name="op">判断方式</param>
        /// <param name="rightField">右表条件字段</param>
        /// <returns></returns>
        public IDBReportService On(string leftField, OperatorType op, string rightField)
        {
            // Empty names would keep IsJoin false and silently drop the join, so they are rejected
            // here instead.
            if (string.IsNullOrEmpty(leftField))
            {
                throw new ArgumentNullException("leftField");
            }
            if (string.IsNullOrEmpty(rightField))
            {
                throw new ArgumentNullException("rightField");
            }
            this.leftFieldName = leftField;
            this.rightFieldName = rightField;
            this.operatorType = op;
            return this;
        }

        public IDBReportService On<T1, T2>(Expression<Func<T1, object>> leftField, OperatorType op, Expression<Func<T2, object>> rightField)
            where T1 : IOperation, new()
            where T2 : IOperation, new()
        {
            // The names are the raw ColumnName values from the mappings of T1 and T2, not passed
            // through GetFormatName as the string-based Select and GroupBy are.
            this.leftFieldName = this.GetTableField(leftField).ColumnName;
            this.rightFieldName = this.GetTableField(rightField).ColumnName;
            this.operatorType = op;
            return this;
        }

        private ITableField GetTableField<T>(Expression<Func<T, object>> filed)
            where T : IOperation, new()
        {
            if (filed == null)
            {
                return null;
            }
            // A lambda that does not resolve to a mapped column of T is reported by throwing
            // rather than by returning null.
            var field = MyType.GetType<T>().GetTableField<object>(filed);
            if (field == null)
            {
                throw new Exception("表达式类型不一致");
            }
            return field;
        }
        #endregion

        #region GroupBy
        /// <summary>
        /// 分组表达式
        /// </summary>
        /// <param name="filed">分组字段</param>
        /// <returns></returns>
        public IDBReportService GroupBy(string filed, string alias)
        {
            if (!string.IsNullOrEmpty(filed))
            {
                // The GROUP BY key is always the formatted name; with an alias the projection
                // becomes name as 'alias', and without one the text is projected as passed in.
                var name = DbSession.DbService.GetFormatName(filed);
                _select_fields.Add(string.IsNullOrEmpty(alias) ? filed : name + " as '" + alias + "'");
                _groupby_fields.Add(name);
            }
            return this;
        }
        #endregion

        #region OrderBy
        /// <summary>
        /// 排序表达式
        /// </summary>
        /// <param name="filed">排序字段</param>
        /// <param name="type">排序方式</param>
        /// <returns></returns>
        public IDBReportService OrderBy(string filed, SortType type)
        {
            if (!string.IsNullOrEmpty(filed))
            {
                // Sort names are formatted the same way and kept in call order.
                var name = DbSession.DbService.GetFormatName(filed);
                _sort_list.Add(new SortCondition(name, type));
            }
            return this;
        }
		#endregion

		/// <summary>
		/// -1 means unpaged; Reset does not restore these, so once Paging is called, paging stays
		/// on for later queries on this instance.
		/// </summary>
		private int _pageIndex = -1;
		private int _pageSize = -1;

		public IDBReportService Paging(int pageIndex, int pageSize)
		{
			_pageIndex = pageIndex;
			_pageSize = pageSize;
			return this;
		}

		/// <summary>
		/// 执行统计
		/// </summary>
		/// <param name="defaultValue">统计异常时返回结果</param>
		/// <returns></returns>
		public DataTable Execute(DataTable defaultValue = null)
        {
            // IsDebug picks the NotParameter builder type, otherwise UsingParameter; ToArray
            // copies the lists, so the builder holds its own snapshot of the collected pieces.
            var builder = DbSession.CreateSqlBuilder(this.IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter)
                                    .Table(_table_name, _table_name_suffix)
                                    .Select(_select_fields.ToArray())
                                    .GroupBy(_groupby_fields.ToArray())
                                    .OrderBy(_sort_list.ToArray());
            //joQin视图
            if (IsJoin)
            {
                // Join copies the parameters of both views into the outer command.
                builder.Join(this.JoinType, this.LeftView, this.RightView)
                        .On(this.leftFieldName, this.operatorType, this.rightFieldName);
            }
            //非join视图
            if (_where_expression != null)
            {
                builder.Where(_where_expression);
            }
            // IN and NOT IN each need both the view and the field; either one alone is ignored.
            if (_where_in_view != null && !string.IsNullOrEmpty(_where_in_field))
            {
                builder.WhereIn(_where_in_field, _where_in_view);
            }
            if (_where_notin_view != null && !string.IsNullOrEmpty(_where_notin_field))
            {
                builder.WhereNotIn(_where_notin_field, _where_notin_view);
            }
            // Both values must be non-negative: Paging(0, 20) reaches PaggingForSelect, while
            // Paging(2, -1) leaves the query unpaged.
            if (_pageIndex >= 0 && _pageSize >= 0)
            {
                builder.PaggingForSelect(_pageIndex, _pageSize);
            }
            // Reset runs only after the builder's Execute returns, so if that call throws, the
            // collected state is still in place.
            var o = builder.Execute(defaultValue, true);
            Reset();
            return o;
        }

        /// <summary>
        /// Builds the same query as Execute but does not run it. The prefix is passed to Table so
        /// the parameters get distinct names when this query is embedded in another one.
        /// </summary>
        private SqlQuerier GetSqlQuerier(string paramsPrefix)
        {
            // Steps match Execute one for one, so a change to the clause order in either method
            // should be mirrored in the other.
            var builder = DbSession.CreateSqlBuilder(this.IsDebug ? SqlBuilderType.NotParameter : SqlBuilderType.UsingParameter)
                           .Table(_table_name, _table_name_suffix, paramsPrefix)
                           .Select(_select_fields.ToArray())
                           .GroupBy(_groupby_fields.ToArray())
                           .OrderBy(_sort_list.ToArray());
            //joQin视图
            if (IsJoin)
            {
                builder.Join(this.JoinType, this.LeftView, this.RightView)
                        .On(this.leftFieldName, this.operatorType, this.rightFieldName);
            }
            //非join视图
            if (_where_expression != null)
            {
                builder.Where(_where_expression);
            }
            if (_where_in_view != null && !string.IsNullOrEmpty(_where_in_field))
            {
                builder.WhereIn(_where_in_field, _where_in_view);
            }
            if (_where_notin_view != null && !string.IsNullOrEmpty(_where_notin_field))
            {
                builder.WhereNotIn(_where_notin_field, _where_notin_view);
            }
            if (_pageIndex >= 0 && _pageSize >= 0)
            {
                builder.PaggingForSelect(_pageIndex, _pageSize);
            }
            return builder;
        }

        public SqlView View(string alias)
        {
            // The alias serves both as the view's alias and as the parameter prefix, so views
            // embedded in one query need different aliases to keep their parameter names apart.
            SqlView view = new(GetSqlQuerier(alias), alias);
            Reset();
            return view;
        }

        public SqlView<T> View<T>(string alias) where T : IOperation, new()
        {
            // Typed form of View; the state is cleared afterwards in the same way.
            SqlView<T> view = new(GetSqlQuerier(alias), alias);
            Reset();
            return view;
        }

        #region IDBReportService<T>

        /// <summary>
        /// 执行统计
        /// </summary>
        /// <returns></returns>
        public TModel[] Execute<TModel>() where TModel : IOperation, new()
        {
            // Runs the untyped Execute with no default value, so the state is reset here too.
            var data = this.Execute();
            //还原字段
            var tableSchema = ((ITypeOperation)MyType.GetType<TModel>()).GetTableSchema();
            DataTableExtension.RestoreColumnName(data, tableSchema);
            //返回结果
            return data.ToBizObjects<TModel>();
        }

        /// <summary>
        /// 重置抽象语法树
        /// </summary>
        public void Reset()
        {
            // New lists are assigned rather than cleared, so arrays or lists already handed out
            // are not affected.
            _select_fields = new List<string>();
            _groupby_fields = new List<string>();
            _where_expression = null;
            _sort_list = new List<SortCondition>();
            _where_in_view = null;
            _where_notin_view = null;
            _where_in_field = null;
            _where_notin_field = null;
        }
        #endregion

        #region 暂时不支持
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }

        public IDBReportService Union(params SqlView[] viewList)
        {
            throw new NotImplementedException("Union 方法未实现");
        }
        public IDBReportService Union<T>(params SqlView<T>[] viewList) where T : IOperation, new()
        {
            throw new NotImplementedException("Union 方法未实现");
        }
        #endregion

        #endregion
    }
}
