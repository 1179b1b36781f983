/*
 * Typed, fluent query building for one entity type T. Each method maps a lambda over T to a column
 * through the type's field map, forwards it to the querier inherited from the non-generic
 * operator, and returns itself so calls chain. Insert and Update fit values to the column before
 * passing them on: strings longer than the column are cut and reported through an exception hook,
 * and "true"/"false" become 1/0 for integer columns. Columns whose schema marks them as absent are
 * skipped without error. The view-based Update overloads copy a column from another query; the
 * longest one also registers the view and adds an EXISTS condition linking the two.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.Extensions;
using System;
using System.Linq.Expressions;

namespace Torlador.Melbetro.ORM
{
    /// <summary>
    /// 通用实体操作类
    /// </summary>
    /// <typeparam name="T">实体类型</typeparam>
    /// <summary>
    /// 内部类，外部不允许访问
    /// </summary>
    internal sealed class DBOperator<T> : DBOperator, IDBOperator<T> where T : IOperation, new()
    {
        /// <summary>
        /// Typed form of the base class's model descriptor, set in each constructor; GetTableField
        /// uses it to map lambdas to columns.
        /// </summary>
        private IMyType<T> _myType;
        /// <summary>
        /// Uses an empty table-name suffix. The cast below needs MyType.GetType&lt;T&gt; to return
        /// an object implementing IMyType&lt;T&gt;, otherwise it throws InvalidCastException.
        /// </summary>
        public DBOperator(IDBSession dbSession, string? key = "", bool usingParameter = true) : base(dbSession, MyType.GetType<T>(false), "", key, usingParameter)
        {
            _myType = (IMyType<T>)_modelType;
        }
        /// <summary>
        /// Same as above, but the base constructor targets the model's table name plus
        /// tableNameSuffix.
        /// </summary>
        public DBOperator(IDBSession dbSession, string tableNameSuffix, string? key, bool usingParameter = true) : base(dbSession, MyType.GetType<T>(false), tableNameSuffix, key, usingParameter)
        {
            _myType = (IMyType<T>)_modelType;
        }

        /// <summary>
        /// 生成视图,目前只支持select类型的查询
        /// </summary>
        /// <param name="alias">视图别名</param>
        /// <returns>视图对象</returns>
        public new SqlView<T> View(string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException(nameof(alias));
            }
            // The view is built over this operator's querier under the given alias.
            return new SqlView<T>(sqlQuerier, alias);
        }

        /* 单表操作*/
        public new IDBOperator<T> Select(params ITableField[] fields)
        {
            // Delegates to the base, which picks a scalar or a column-list query, then returns the
            // typed interface so the chain keeps T.
            base.Select(fields);
            return this;
        }

        public IDBOperator<T> Select(Expression<Func<T, string>> field)
        {
            // A null expression gives null and nothing is selected; an expression that does not
            // resolve to a column of T throws.
            var tableSchema = GetTableField(field);
            if (tableSchema != null)
            {
                // The column name is formatted for the active database and the alias is written in
                // single quotes, e.g. alias Name ends in as 'Name'.
                sqlQuerier.Select($"{DbSession.DbService.GetFormatName(tableSchema.ColumnName)} as '{tableSchema.ColumnAlias}'");
            }
            return this;
        }
        /// <summary>
        /// T1 is constrained to struct, so value-type properties are selected here, while string
        /// properties use the overloads beside it.
        /// </summary>
        public IDBOperator<T> Select<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct
        {
            foreach (var filed in fileds)
            {
                var tableSchema = GetTableField(filed);
                if (tableSchema != null)
                {
                    sqlQuerier.Select($"{DbSession.DbService.GetFormatName(tableSchema.ColumnName)} as '{tableSchema.ColumnAlias}'");
                }
            }
            return this;
        }
        public IDBOperator<T> Select(params Expression<Func<T, string>>[] fileds)
        {
            // With no expressions the querier's parameterless Select is called, and the loop below
            // then adds nothing.
            if (fileds.Length == 0)
            {
                sqlQuerier.Select();
            }
            foreach (var filed in fileds)
            {
                var tableSchema = GetTableField(filed);
                if (tableSchema != null)
                {
                    sqlQuerier.Select($"{DbSession.DbService.GetFormatName(tableSchema.ColumnName)} as '{tableSchema.ColumnAlias}'");
                }
            }
            return this;
        }
        public IDBOperator<T> OrderBy<T1>(Expression<Func<T, T1>> filed, SortType type)
        {
            var tableSchema = GetTableField(filed);
            if (tableSchema != null)
            {
                // Sorts by the raw column name, unlike Select, which passes the name through
                // GetFormatName.
                sqlQuerier.OrderBy(new SortCondition(tableSchema.ColumnName, type));
            }
            return this;
        }

        public IDBOperator<T> Insert<T1>(Expression<Func<T, T1?>> filed, T1? value)
        {
            var tableSchema = GetTableField(filed);
            // A column the schema marks as absent is skipped without error, and the chain
            // continues without that value.
            if (tableSchema.ColumnExist == ColumnExistState.NotExists)
            {
                return this;
            }
            /*判断长度，超长截取*/
            object? setValue = value;
            switch (tableSchema.DataType)
            {
                case BaseDataType.String:
                    {
                        // Example: for a column of Length 5, "abcdefgh" becomes "abcde". The hook
                        // then reports the type name, column, limit and the already-cut value, and
                        // the insert still goes ahead.
                        if (setValue != null && setValue.ToString().Length > tableSchema.Length)
                        {
                            setValue = setValue.ToString().Substring(0, tableSchema.Length);
                            new ExceptionHook<MetaCodes>(MetaCodes.S3101, new string[] { typeof(T).FullName, tableSchema.ColumnName, tableSchema.Length.ToString(), setValue.ToString() }).Submit(OperationType.CommitAndError, LogSource.System);
                        }
                        break;
                    }
                case BaseDataType.Int:
                    {
                        // Booleans give "True"/"False" from ToString, so lower-casing maps true to
                        // 1 and false to 0; any other value passes through unchanged.
                        if (setValue?.ToString().ToLower() == "false")
                        {
                            setValue = 0;
                        }
                        if (setValue?.ToString().ToLower() == "true")
                        {
                            setValue = 1;
                        }
                        break;
                    }
            }
            // Every non-null value goes through as a string; the querier quotes it, so "O'Neil" is
            // stored as "O'Neil".
            base.Insert(tableSchema, setValue == null ? null : setValue.ToString());
            return this;
        }
        /// <summary>
        /// Mirrors Insert: the same skip for absent columns, the same cutting and hook report for
        /// long strings, and the same true/false to 1/0 mapping, ending in a column assignment.
        /// </summary>
        public IDBOperator<T> Update<T1>(Expression<Func<T, T1?>> filed, T1? value)
        {
            var tableSchema = GetTableField(filed);
            if (tableSchema.ColumnExist == ColumnExistState.NotExists)
            {
                return this;
            }
            object? setValue = value;
            switch (tableSchema.DataType)
            {
                case BaseDataType.String:
                    {
                        if (setValue != null && setValue.ToString().Length > tableSchema.Length)
                        {
                            setValue = setValue.ToString().Substring(0, tableSchema.Length);
                            new ExceptionHook<MetaCodes>(MetaCodes.S3101, new string[] { typeof(T).FullName, tableSchema.ColumnName, tableSchema.Length.ToString(), setValue.ToString() }).Submit(OperationType.CommitAndError, LogSource.System);
                        }
                        break;
                    }
                case BaseDataType.Int:
                    {
                        if (setValue?.ToString().ToLower() == "false")
                        {
                            setValue = 0;
                        }
                        if (setValue?.ToString().ToLower() == "true")
                        {
                            setValue = 1;
                        }
                        break;
                    }
            }
            base.Update(tableSchema, setValue == null ? null : setValue.ToString());
            return this;
        }
        /// <summary>
        /// 将视图关联的某一列的值更新到当前表的指定列之中
        /// </summary>
        /// <typeparam name="T1">字段类型</typeparam>
        /// <param name="filed">更新的字段</param>
        /// <param name="view">视图对象</param>
        /// <param name="valueField">视图列</param>
        public IDBOperator<T> Update<T1>(Expression<Func<T, T1?>> filed, SqlView view, string valueField)
        {
            var tableSchema = GetTableField(filed);
            if (tableSchema.ColumnExist == ColumnExistState.NotExists)
            {
                return this;
            }
            // A value containing a dot is taken as already qualified and used as is; otherwise the
            // view alias is prefixed, so alias v and valueField Price give v.Price. This overload
            // does not register the view with the querier.
            if (valueField.Contains("."))
            {
                base.Update(tableSchema, valueField);
            }
            else
            {
                base.Update(tableSchema, $"{view.Alias}.{valueField}");
            }
            return this;
        }
        /// <summary>
        /// 将视图关联的某一列的值更新到当前表的指定列之中
        /// </summary>
        /// <typeparam name="T1">字段类型</typeparam>
        /// <param name="filed">更新的字段</param>
        /// <param name="view">视图对象</param>
        /// <param name="valueField">视图列</param>
        /// <param name="leftFiled">左侧匹配列</param>
        /// <param name="rightField">右侧匹配列</param>
        public IDBOperator<T> Update<T1>(Expression<Func<T, T1?>> filed, SqlView view, string valueField, Expression<Func<T, T1>> leftFiled, string rightField)
        {
            // Fixes the join to JoinType.Left and the match to equality between the table column
            // and rightField.
            return Update(filed, view, valueField, JoinType.Left, leftFiled, OperatorType.Equal, rightField);
        }
        /// <summary>
        /// 将视图关联的某一列的值更新到当前表的指定列之中
        /// </summary>
        /// <typeparam name="T1">字段类型</typeparam>
        /// <param name="filed">更新的字段</param>
        /// <param name="view">视图对象</param>
        /// <param name="valueField">视图列</param>
        /// <param name="leftFiled">左侧匹配列</param>
        /// <param name="op">运算符</param>
        /// <param name="rightField">右侧匹配列</param>

        public IDBOperator<T> Update<T1>(Expression<Func<T, T1?>> filed, SqlView view, string valueField, JoinType joinType, Expression<Func<T, T1>> leftFiled, OperatorType op, string rightField)
        {
            var tableSchema = GetTableField(filed);
            if (tableSchema.ColumnExist == ColumnExistState.NotExists)
            {
                return this;
            }
            // Registers the view with the querier before the assignment and the EXISTS condition
            // refer to its alias.
            SetView(view);
            if (valueField.Contains("."))
            {
                base.Update(tableSchema, valueField);
            }
            else
            {
                base.Update(tableSchema, $"{view.Alias}.{valueField}");
            }
            // Compares leftFiled, resolved under the "default" prefix, with rightField using op.
            // rightField goes in verbatim as a function-type condition rather than being resolved
            // to a column.
            this.WhereExists(new ConditionExpression(leftFiled.GetCondition("default", null), new LambdaExpressionOperator() { Operator = op }, new Condition(ConditionType.Funcion, rightField)));
            return this;
        }
        public IDBOperator<T> Where(Expression<Func<T, bool>> expression)
        {
            // The lambda is translated by the descriptor from MyType.GetType<T> rather than the
            // cached _myType, and is added to the root condition group.
            sqlQuerier.Where(MyType.GetType<T>(false).GetWhere(expression), "root");
            return this;
        }

        public IDBOperator<T> WhereIn<T1>(Expression<Func<T, T1>> filed, SqlView view)
        {
            // The column name comes from GetFieldName, so a null expression filters on an empty
            // name.
            sqlQuerier.WhereIn(GetFieldName(filed), view);
            return this;
        }

        public IDBOperator<T> WhereNotIn<T1>(Expression<Func<T, T1>> filed, SqlView view)
        {
            sqlQuerier.WhereNotIn(GetFieldName(filed), view);
            return this;
        }


        #region IOperator
        /// <summary>
        /// These explicit implementations are reachable only through IDBOperator&lt;T&gt; and
        /// return the typed interface. A null field counts with *.
        /// </summary>
        IDBOperator<T> IDBOperator<T>.Count(ITableField? field)
        {
            sqlQuerier.Count(field == null ? "*" : field.ColumnName);
            return this;
        }

        IDBOperator<T> IDBOperator<T>.Count()
        {
            sqlQuerier.Count("*");
            return this;
        }

        /// <summary>
        /// Same paging call as the base Paging; this version only changes the return type to
        /// IDBOperator&lt;T&gt;.
        /// </summary>
        IDBOperator<T> IDBOperator<T>.Paging(int pageIndex, int pageSize)
        {
            sqlQuerier.PaggingForSelect(pageIndex, pageSize);
            return this;
        }

        IDBOperator<T> IDBOperator<T>.Delete()
        {
            // This resolves to the inherited public Delete, not to this method, because an
            // explicit interface member cannot be called by its plain name.
            this.Delete();
            return this;
        }
        /// <summary>
        /// Returns an empty string for a null expression; a non-null expression that the type
        /// cannot map still throws through GetTableField.
        /// </summary>
        private string GetFieldName<T1>(Expression<Func<T, T1>> field)
        {
            var model = GetTableField(field);
            if (model == null)
            {
                return string.Empty;
            }
            return model.ColumnName;
        }
        private ITableField GetTableField<T1>(Expression<Func<T, T1>> field)
        {
            // Null input is the only case that yields null. A non-null expression that _myType
            // cannot map throws, so any non-null result is a resolved column.
            if (field == null)
            {
                return null;
            }
            var item = _myType.GetTableField(field);
            if (item == null)
            {
                throw new System.Exception("表达式类型不一致");
            }
            return item;
        }
        #endregion
    }
}
