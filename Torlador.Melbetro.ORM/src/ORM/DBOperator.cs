/*
 * Untyped fluent operator over one table. The constructor binds a session, a model descriptor and
 * a SQL builder, and every later method forwards a column name or condition to that single querier
 * and returns itself. The querier collects select, insert, update, delete, filter, sort and paging
 * parts until Execute runs it immediately or ExecuteAt registers it as a timed job under the
 * operator's Key. Afterwards AfterExecute subscribers receive the rendered SQL and the key.
 * Database errors reported by the builder come back through ErrorHandler, which resynchronises the
 * table schema when a column is missing.
 */
using Microsoft.CSharp.RuntimeBinder;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.Extensions;
using Torlador.Melbetro.Job;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Torlador.Melbetro.ORM
{
    internal class DBOperator : IDBOperator
    {
        /// <summary>
        /// Identity of this operator, passed to scheduled jobs and to AfterExecute; a blank key is
        /// replaced in the constructor.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Raised after Execute returns a non-NULL result, and after every ExecuteAt call.
        /// </summary>
        public event EventHandler<AfterExecuteEventArgs>? AfterExecute;
        /// <summary>
        /// The single query builder for this operator's table; derived classes write to it
        /// directly.
        /// </summary>
        protected SqlQuerier sqlQuerier;
        private IDBSession _dbSession;
        public IDBSession DbSession
        { get { return _dbSession; } }
        protected IMyType _modelType;
        /// <summary>
        /// Appended to the model's table name when the builder is created.
        /// </summary>
        private string _tableNameSuffix = "";
        internal DBOperator(IDBSession dbSession, IMyType modelType, string tableNameSuffix = "", string? key = null, bool usingParameter = true)
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException(nameof(dbSession));
            }
            // IsNullOrWhiteSpace already covers null and empty, so null, "" and "  " all get a
            // fresh GUID as key.
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            {
                Key = Guid.NewGuid().ToString();
            }
            else
            {
                Key = key;
            }
            _dbSession = dbSession;
            _modelType = modelType;
            _tableNameSuffix = tableNameSuffix;
            /*构建SQLBuilder*/
            var sqlBuilder = dbSession.CreateSqlBuilder(usingParameter ? SqlBuilderType.UsingParameter : SqlBuilderType.NotParameter, ErrorHandler);
            // Targets the model's table plus suffix; the cast requires the builder's Table result
            // to be a SqlQuerier.
            sqlQuerier = (SqlQuerier)(sqlBuilder.Table(modelType.GetTableName(), _tableNameSuffix, ""));
        }

        /// <summary>
        /// Only a missing column triggers any action: the model's table schema is synchronised with
        /// the database. Missing tables, connection errors and all other types are ignored.
        /// </summary>
        private void ErrorHandler(DbExceptionMessage message)
        {
            switch (message.ExceptionType)
            {
                case DbExceptionType.TableNotExists:
                    {
                        break;
                    }
                case DbExceptionType.ColumnNotExists:
                    {
                        _dbSession.SynchroDbSchema(_modelType.GetTableSchema(false), "");
                        break;
                    }
                case DbExceptionType.ConnectionError:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        #region IOperator

        public IDBOperator Select(params ITableField[] fields)
        {
            // Exactly one field builds a scalar query; zero or several fields build a list of
            // formatted column names.
            if (fields != null && fields.Length == 1)
            {
                sqlQuerier.Scalar($"{_dbSession.DbService.GetFormatName(fields[0].ColumnName)}");
            }
            else
            {
                sqlQuerier.Select(fields.Select(p => $"{_dbSession.DbService.GetFormatName(p.ColumnName)}").ToArray());
            }
            return this;
        }

        public IDBOperator Count(ITableField? field = null)
        {
            // A null field counts with *; otherwise the bare, unformatted column name is used.
            sqlQuerier.Count(field == null ? "*" : field.ColumnName);
            return this;
        }

        public IDBOperator Delete()
        {
            sqlQuerier.Delete();
            return this;
        }

        public IDBOperator Insert(ITableField field, object? value)
        {
            // Column names are passed here without formatting; value handling is left to the
            // querier.
            sqlQuerier.Insert(field.ColumnName, value);
            return this;
        }
        protected IDBOperator SetView(SqlView view)
        {
            sqlQuerier.SetView(view);
            return this;
        }
        public IDBOperator Update(ITableField field, object? value)
        {
            sqlQuerier.Update(field.ColumnName, value);
            return this;
        }

        /// <summary>
        /// The Where overloads differ only in which of group logic, group name, inner logic and
        /// operator they pass on; each reduces the field to its column name first.
        /// </summary>
        public IDBOperator Where(LogicType gLogic, string group, LogicType logic, ITableField field, OperatorType op, object? value)
        {
            sqlQuerier.Where(gLogic, group, logic, field.ColumnName, op, value);
            return this;
        }

        public IDBOperator Where(LogicType logic, ITableField field, OperatorType op, object? value)
        {
            sqlQuerier.Where(logic, field.ColumnName, op, value);
            return this;
        }

        public IDBOperator Where(LogicType gLogic, string group, ITableField field, OperatorType op, object? value)
        {
            sqlQuerier.Where(gLogic, group, field.ColumnName, op, value);
            return this;
        }

        public IDBOperator Where(LogicType gLogic, string group, ITableField field, object? value)
        {
            sqlQuerier.Where(gLogic, group, field.ColumnName, value);
            return this;
        }

        public IDBOperator Where(IExpression expression)
        {
            // Expression conditions, like those from WhereExists and WhereNotExists, are attached
            // to the "root" group.
            sqlQuerier.Where(expression, "root");
            return this;
        }

        public IDBOperator Where(ITableField field, OperatorType op, object? value)
        {
            sqlQuerier.Where(field.ColumnName, op, value);
            return this;
        }

        public IDBOperator Where(ITableField field, object? value)
        {
            sqlQuerier.Where(field.ColumnName, value);
            return this;
        }

        public IDBOperator WhereExists(IExpression expression)
        {
            sqlQuerier.WhereExists(expression, "root");
            return this;
        }

        public IDBOperator WhereIn(LogicType logic, ITableField field, SqlView view)
        {
            sqlQuerier.WhereIn(logic, field.ColumnName, view);
            return this;
        }

        public IDBOperator WhereIn(ITableField field, SqlView view)
        {
            sqlQuerier.WhereIn(field.ColumnName, view);
            return this;
        }

        public IDBOperator WhereNotExists(IExpression expression)
        {
            sqlQuerier.WhereNotExists(expression, "root");
            return this;
        }

        public IDBOperator WhereNotIn(LogicType logic, ITableField field, SqlView view)
        {
            sqlQuerier.WhereNotIn(logic, field.ColumnName, view);
            return this;
        }

        public IDBOperator WhereNotIn(ITableField field, SqlView view)
        {
            sqlQuerier.WhereNotIn(field.ColumnName, view);
            return this;
        }

        public IDBOperator Limit(int length, int offset = 0)
        {
            // offset defaults to 0, so Limit(10) passes length 10 and offset 0.
            sqlQuerier.LimitForSelect(length, offset);
            return this;
        }

        public IDBOperator Paging(int pageIndex, int pageSize)
        {
            sqlQuerier.PaggingForSelect(pageIndex, pageSize);
            return this;
        }

        public IDBOperator OrderBy(params SortCondition[] conditions)
        {
            sqlQuerier.OrderBy(conditions);
            return this;
        }
        /// <summary>
        /// 构建SQL参数查询的SQL
        /// </summary>
        internal string BuildSql()
        {
            // Execute and ExecuteAt call this after running, so the event carries the SQL as it
            // stands at that point.
            return sqlQuerier.BuildSql(false);
        }
        /// <summary>
        /// 生成视图
        /// </summary>
        /// <param name="alias">视图别名</param>
        /// <returns>视图对象</returns>
        public SqlView View(string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException(nameof(alias));
            }
            // The view is built over this operator's querier under the given alias.
            return new SqlView(sqlQuerier, alias);
        }

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <returns>结果集</returns>
        public T? Execute<T>(T? defaultValue = default)
        {
            // The result is dynamic, so the cast below is resolved at run time.
            dynamic data = sqlQuerier.Execute(defaultValue, true);
            // A database NULL returns default(T) at once, and in that case AfterExecute is not
            // raised.
            if (data is DBNull && data == DBNull.Value)
            {
                return default;
            }
            // A value that cannot be converted to T throws at run time.
            T? result = (T)data;
            if (AfterExecute != null)
            {
                // Schedule is null here, marking an immediate run.
                AfterExecute(this, new AfterExecuteEventArgs() { Sql = BuildSql(), Key = Key, Schedule = null });
            }
            return result;
        }
        /// <summary>
        /// 预约执行,注意预约只有非查询有效，查询会编译不通过
        /// </summary>
        /// <param name="schedule">时间规则</param>
        /// <param name="drop">是否覆盖</param>
        /// <param name="enable">是否启用定时器</param>
        /// <param name="selfDestruct">执行一次后自动销毁</param>
        public int ExecuteAt(ITimerSchedule schedule, bool drop, bool enable, bool selfDestruct = false)
        {
            // The operator's Key identifies the job; drop, enable and selfDestruct are passed
            // through, and the querier's count is returned unchanged.
            var num = sqlQuerier.ExecuteAt(Key, schedule, drop, enable, selfDestruct);
            if (AfterExecute != null)
            {
                AfterExecute(this, new AfterExecuteEventArgs() { Sql = BuildSql(), Key = Key, Schedule = schedule });
            }
            return num;
        }
        /// <summary>
        /// 预约执行,注意预约只有非查询有效，查询会编译不通过
        /// </summary>
        /// <param name="schedule">时间规则</param>
        /// <param name="selfDestruct">执行一次后自动销毁</param>
        public int ExecuteAt(ITimerSchedule schedule, bool selfDestruct = false)
        {
            // Shortcut that always overwrites an existing job and enables the timer.
            return ExecuteAt(schedule, true, true, selfDestruct);
        }
        /// <summary>
        /// 预约执行,注意预约只有非查询有效，查询会编译不通过
        /// </summary>
        /// <param name="time">指定时间表达式</param>
        /// <param name="selfDestruct">执行一次后自动销毁</param>
        public int ExecuteAt(DateTime time, bool selfDestruct = false)
        {
            // Wraps a single point in time in a TimerSchedule and uses the overwrite-and-enable
            // shortcut.
            return ExecuteAt(new TimerSchedule(time), selfDestruct);
        }
        /// <summary>
        /// Payload of AfterExecute: Schedule is null for Execute and holds the schedule for
        /// ExecuteAt.
        /// </summary>
        public class AfterExecuteEventArgs : EventArgs
        {
            public string? Sql { get; set; }
            public string? Key { get; set; }
            public ITimerSchedule? Schedule { get; set; }
        }
        #endregion
    }
}
