/*
 * Adds typed overloads to the report builder that take lambdas over the model type T. Each lambda
 * is resolved through T's mapping to a column, formatted by the session's DbService, and appended
 * as SQL text to the inherited projection, GROUP BY, sort or filter fields. Aggregate helpers wrap
 * the formatted name in avg, sum, count, max or min with an alias. The Format methods splice
 * several formatted names into a caller-supplied composite format string. The constructor fixes
 * the table name from T's mapping, and execution, paging and view creation run through the
 * inherited DBReportService methods, so the same reset behavior applies.
 */
using System;
using System.Collections.Generic;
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
    /// <typeparam name="T">目标对象类型</typeparam>
    internal sealed class ReportService<T> : DBReportService, IDBReportService<T> where T : IOperation, new()
    {
        /// <summary>
        /// 对象类型操作对象
        /// </summary>
        private IMyType<T> _myType;
        /// <summary>
        /// Table name and suffix are fixed here for the lifetime of the instance; Reset leaves both
        /// unchanged.
        /// </summary>
        public ReportService(IDBSession dbSession, string tableNameSuffix = "") : base(dbSession)
        {
            _myType = MyType.GetType<T>();
            _table_name = ((ITypeOperation)_myType).GetTableName();
            _table_name_suffix = tableNameSuffix;
        }

        #region Select
        /// <summary>
        /// 设置投影表达式
        /// </summary>
        /// <param name="filed">投影字段</param>
        /// <param name="alias">字段别名</param>
        /// <returns></returns>
        public IDBReportService<T> Select(Expression<Func<T, string>> filed, string alias, bool distinct = false)
        {
            // An empty alias throws before anything is added, so every entry from this overload
            // carries an as clause; a null lambda resolves to null and adds nothing.
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                //统计类字段使用as命令必要性分析，
                this._select_fields.Add((distinct ? "DISTINCT " : "") + (string.IsNullOrEmpty(alias) ? fileds : fileds + " as '" + alias + "'"));
            }
            return this;
        }
        /// <summary>
        /// 设置单字段投影表达式
        /// </summary>
        /// <param name="filed">投影字段</param>
        /// <param name="alias">字段别名</param>
        /// <returns></returns>
        public IDBReportService<T> Select<T1>(Expression<Func<T, T1>> filed, string alias, bool distinct = false) where T1 : struct
        {
            // Same behavior as the string overload above, for properties of value type (T1 is
            // constrained to struct).
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                //统计类字段使用as命令必要性分析，
                this._select_fields.Add((distinct ? "DISTINCT " : "") + (string.IsNullOrEmpty(alias) ? fileds : fileds + " as '" + alias + "'"));
            }
            return this;
        }

        /// <summary>
        /// 设置多值类型投影表达式
        /// </summary>
        /// <param name="fileds">投影字段</param>
        /// <returns></returns>
        public IDBReportService<T> Select<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct
        {
            foreach (var item in fileds)
            {
                // Entries are added without an alias; null lambdas are skipped.
                var f = this.GetFieldName(item);
                if (!string.IsNullOrEmpty(f))
                {
                    //统计类字段使用as命令必要性分析，
                    this._select_fields.Add(f);
                }
            }
            return this;
        }

        /// <summary>
        /// 设置多个字段投影表达式
        /// </summary>
        /// <param name="fileds">投影字段</param>
        /// <returns></returns>
        public IDBReportService<T> Select(params Expression<Func<T, string>>[] fileds)
        {
            foreach (var item in fileds)
            {
                var f = this.GetFieldName(item);
                if (!string.IsNullOrEmpty(f))
                {
                    //统计类字段使用as命令必要性分析，
                    this._select_fields.Add(f);
                }
            }
            return this;
        }

        #region 平均值表达式

        /// <summary>
        /// 设置平均值投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <param name="alias">字段统计标识</param>
        /// <returns></returns>
        public IDBReportService<T> Average<T1>(Expression<Func<T, T1>> filed, string alias) where T1 : struct
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                // Example: with the column formatted as F and alias "avgPrice", this adds avg(F)
                // as 'avgPrice'.
                string method = "avg(" + fileds + ")";
                _select_fields.Add(method + " as " + (string.IsNullOrEmpty(alias) ? fileds : "'" + alias + "'"));
            }
            return this;
        }


        /// <summary>
        /// 设置多个字段平均值投影表达式
        /// </summary>
        /// <param name="fileds">投影字段</param>
        /// <returns></returns>
        public IDBReportService<T> Average<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct
        {
            foreach (var item in fileds)
            {
                var f = this.GetFieldName(item);
                if (!string.IsNullOrEmpty(f))
                {
                    //统计类字段使用as命令必要性分析，
                    this._select_fields.Add(f = "avg(" + f + ") as " + f);
                }
            }
            return this;
        }
        #endregion

        #region 求和表达式
        /// <summary>
        /// 设置求和投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <param name="alias">字段统计标识</param>
        /// <returns></returns>
        public IDBReportService<T> Sum<T1>(Expression<Func<T, T1>> filed, string alias) where T1 : struct
        {
            // Unlike Average, an empty alias is accepted here and the formatted column name is
            // used instead, e.g. sum(F) as F.
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                string method = "sum(" + fileds + ")";
                _select_fields.Add(method + " as " + (string.IsNullOrEmpty(alias) ? fileds : "'" + alias + "'"));
            }
            return this;
        }


        /// <summary>
        /// 设置求和投影表达式
        /// </summary>
        /// <param name="fileds">投影字段</param>
        /// <returns></returns>
        public IDBReportService<T> Sum<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct
        {
            foreach (var item in fileds)
            {
                var f = this.GetFieldName(item);
                if (!string.IsNullOrEmpty(f))
                {
                    //统计类字段使用as命令必要性分析，
                    this._select_fields.Add(f = "sum(" + f + ") as " + f);
                }
            }
            return this;
        }

        #endregion

        #region 计数表达式

        /// <summary>
        /// 设置计数投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <param name="distinct">是否进行去重</param>
        /// <returns></returns>
        public IDBReportService<T> Count<T1>(Expression<Func<T, T1>> filed, bool distinct = true)
        {
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                // distinct defaults to true, so Count(x => x.Id) with the column formatted as F
                // adds count(DISTINCT F) as F; with false it adds count( F) as F.
                string method = "count(" + (distinct ? "DISTINCT" : "") + " " + fileds + ") as " + fileds;
                _select_fields.Add(method);
            }
            return this;
        }

        /// <summary>
        /// 设置计数投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <param name="alias">字段统计标识</param>
        /// <param name="distinct">是否进行去重</param>
        /// <returns></returns>
        public IDBReportService<T> Count<T1>(Expression<Func<T, T1>> filed, string alias, bool distinct = true)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                // Here the alias follows as unquoted, unlike the quoted alias in Average and Sum,
                // so it reaches the SQL as a bare identifier.
                string method = "count(" + (distinct ? "DISTINCT" : "") + " " + fileds + ") as " + alias;
                _select_fields.Add(method);
            }
            return this;
        }
        #endregion
        #endregion

        #region Max,Min
        /// <summary>
        /// 最大值投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <returns></returns>
        public IDBReportService<T> Max<T1>(Expression<Func<T, T1>> filed) where T1 : struct
        {
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                // Without a name the aggregate is aliased with the formatted column name, e.g.
                // max( F) as F; Min below does the same with min.
                string method = "max( " + fileds + ") as " + fileds;
                _select_fields.Add(method);
            }
            return this;
        }
        /// <summary>
        /// 最大值投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <param name="name">统计值名称</param>
        /// <returns></returns>
        public IDBReportService<T> Max<T1>(Expression<Func<T, T1>> filed, string name) where T1 : struct
        {
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                // The name is appended after as without quotes.
                string method = "max( " + fileds + ") as " + name;
                _select_fields.Add(method);
            }
            return this;
        }
        /// <summary>
        /// 最小值投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <returns></returns>
        public IDBReportService<T> Min<T1>(Expression<Func<T, T1>> filed) where T1 : struct
        {
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                string method = "min( " + fileds + ") as " + fileds;
                _select_fields.Add(method);
            }
            return this;
        }
        /// <summary>
        /// 最小值投影表达式
        /// </summary>
        /// <param name="filed">统计字段</param>
        /// <param name="name">统计值名称</param>
        /// <returns></returns>
        public IDBReportService<T> Min<T1>(Expression<Func<T, T1>> filed, string name) where T1 : struct
        {
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                string method = "min( " + fileds + ") as " + name;
                _select_fields.Add(method);
            }
            return this;
        }
        #endregion

        #region Group
        /// <summary>
        /// 分组表达式
        /// </summary>
        /// <param name="fileds">分组字段</param>
        /// <returns></returns>
        public IDBReportService<T> GroupBy<T1>(params Expression<Func<T, T1>>[] fileds)
        {
            // Each field is both projected and grouped on, so grouped columns appear in the
            // result; null lambdas are skipped.
            foreach (var item in fileds)
            {
                var f = this.GetFieldName(item);
                if (!string.IsNullOrEmpty(f))
                {
                    this._select_fields.Add(f);
                    this._groupby_fields.Add(f);
                }
            }
            return this;
        }
        /// <summary>
        /// 分组表达式
        /// </summary>
        /// <param name="filed">分组字段</param>
        /// <returns></returns>
        public IDBReportService<T> GroupBy<T1>(Expression<Func<T, T1>> filed, string alias)
        {
            // The alias is required; the projection becomes F as 'alias' while the GROUP BY key
            // stays the bare F.
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException("alias");
            }
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                _select_fields.Add(string.IsNullOrEmpty(alias) ? fileds : fileds + " as '" + alias + "'");
                _groupby_fields.Add(fileds);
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
        public IDBReportService<T> OrderBy<T1>(Expression<Func<T, T1>> filed, SortType type)
        {
            // Sort conditions keep call order; a null lambda adds nothing.
            var fileds = GetFieldName(filed);
            if (!string.IsNullOrEmpty(fileds))
            {
                _sort_list.Add(new SortCondition(fileds, type));
            }
            return this;
        }
        #endregion

        #region Where ,Between ,In ,NotIn

        /// <summary>
        /// where 条件表达式
        /// </summary>
        /// <param name="expression">where 条件表达式</param>
        /// <returns></returns>
        public IDBReportService<T> Where(Expression<Func<T, bool>> expression)
        {
            // Only one where expression per query: a second call throws until Reset, run by
            // Execute or View, clears it, so all conditions belong in one lambda.
            if (_where_expression != null)
            {
                throw new Exception("where 条件已设置");
            }
            // GetWhere turns the lambda into the IExpression that Execute passes to the builder's
            // Where.
            _where_expression = MyType.GetType<T>().GetWhere(expression);
            return this;
        }

        /// <summary>
        /// where In 条件表达式
        /// </summary>
        /// <param name="filed">条件字段</param>
        /// <param name="view">子查询视图</param>
        /// <returns></returns>
        public IDBReportService<T> WhereIn<T1>(Expression<Func<T, T1>> filed, SqlView view)
        {
            // Only one IN subquery is held; a later call replaces both the earlier view and its
            // field, and WhereNotIn below behaves the same way.
            _where_in_view = view;
            _where_in_field = GetFieldName(filed);
            return this;
        }

        /// <summary>
        /// where NotIn 条件表达式
        /// </summary>
        /// <param name="filed">条件字段</param>
        /// <param name="view">子查询视图</param>
        /// <returns></returns>
        public IDBReportService<T> WhereNotIn<T1>(Expression<Func<T, T1>> filed, SqlView view)
        {
            _where_notin_view = view;
            _where_notin_field = GetFieldName(filed);
            return this;
        }
        #endregion

        #region Common
        /// <summary>
        /// 获取表达式对应的列
        /// </summary>
        private ITableField GetTableField<T1>(Expression<Func<T, T1>> filed)
        {
            if (filed == null)
            {
                return null;
            }
            return MyType.GetType<T>().GetTableField(filed);
        }
        /// <summary>
        /// 将表达式转化为库表字段名表述
        /// </summary>
        /// <param name="filed">表达式字段</param>
        private string GetFieldName<T1>(Expression<Func<T, T1>> filed)
        {
            if (filed == null)
            {
                return null;
            }
            // A lambda that maps to no column of T throws, so a null result means only that the
            // lambda itself was null, which every caller treats as skip.
            var field = MyType.GetType<T>().GetTableField(filed);
            if (field == null)
            {
                throw new Exception("表达式类型不一致");
            }
            // Formatting by the session's DbService gives the typed overloads the same column
            // notation as the string-based methods of the base class.
            return base.DbSession.DbService.GetFormatName(field.ColumnName);
        }
        #endregion

        #region 表达式处理
        /// <summary>
        /// 设置投影表达式
        /// </summary>
        /// <param name="methodFormat">投影表达式（字段/表达式）</param>
        /// <param name="fileds">字段列表</param>
        /// <returns></returns>
        public IDBReportService<T> SelectFormat(string methodFormat, Expression<Func<T, object>>[] fileds)
        {
            // Example: SelectFormat("concat({0},{1})", [x => x.A, x => x.B]) with the columns
            // formatted as FA and FB adds concat(FA,FB); null lambdas are dropped first, which
            // moves later names to lower placeholders, and a placeholder past the name count makes
            // string.Format throw FormatException.
            List<string> fieldNames = new List<string>();
            foreach (var item in fileds)
            {
                var fieldName = GetFieldName(item);
                if (!string.IsNullOrEmpty(fieldName))
                {
                    fieldNames.Add(fieldName);
                }
            }

            // The composed expression is added with no alias.
            this._select_fields.Add(string.Format(methodFormat, fieldNames.ToArray()));
            return this;
        }

        /// <summary>
        /// 设置分组表达式
        /// </summary>
        /// <param name="methodFormat">分组表达式（字段/表达式）</param>
        /// <param name="fileds">字段列表</param>
        /// <returns></returns>
        public IDBReportService<T> GroupByFormat(string methodFormat, Expression<Func<T, object>>[] fileds)
        {
            List<string> fieldNames = new List<string>();
            foreach (var item in fileds)
            {
                var fieldName = GetFieldName(item);
                if (!string.IsNullOrEmpty(fieldName))
                {
                    fieldNames.Add(fieldName);
                }
            }

            // Only the GROUP BY list receives the expression; unlike GroupBy it is not projected,
            // so SelectFormat is needed if it must appear in the result.
            this._groupby_fields.Add(string.Format(methodFormat, fieldNames.ToArray()));
            return this;
        }

        /// <summary>
        /// 设置排序表达式
        /// </summary>
        /// <param name="methodFormat">排序表达式（字段/表达式）</param>
        /// <param name="type">排序方式</param>
        /// <param name="fileds">字段列表</param>
        /// <returns></returns>
        public IDBReportService<T> OrderByFormat(string methodFormat, SortType type, Expression<Func<T, object>>[] fileds)
        {
            List<string> fieldNames = new List<string>();
            foreach (var item in fileds)
            {
                var fieldName = GetFieldName(item);
                if (!string.IsNullOrEmpty(fieldName))
                {
                    fieldNames.Add(fieldName);
                }
            }

            // The composed expression becomes one sort condition with the given direction, after
            // any already added.
            this._sort_list.Add(new SortCondition(string.Format(methodFormat, fieldNames.ToArray()), type));
            return this;
        }
        #endregion

        /// <summary>
        /// Paging as in DBReportService, returning the typed service so calls can go on.
        /// </summary>
        public new IDBReportService<T> Paging(int pageIndex, int pageSize)
        {
            // Hides the base Paging so that chained calls keep the typed interface; the same base
            // fields are set.
            base.Paging(pageIndex, pageSize);
            return this;
        }

        /// <summary>
        /// 生成数据表视图
        /// </summary>
        /// <param name="alias">表别名</param>
        /// <returns></returns>
        public new SqlView<T> View(string alias)
        {
            // Goes through the generic base View, so the alias is also the parameter prefix and
            // the builder state is reset afterwards.
            return base.View<T>(alias);
        }
    }
}
