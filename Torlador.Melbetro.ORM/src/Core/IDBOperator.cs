/*
 * Declares a chainable query builder over one data model. Clause methods such as Select, Where,
 * OrderBy, Paging, Insert, Update and Delete return the operator, so calls can be chained until
 * Execute or ExecuteAt, which return a result or a number instead. The generic interface extends
 * the untyped one: it adds clauses written as lambdas over the model type T, while the base
 * interface takes ITableField values. View wraps the statement built so far under an alias, so it
 * can be passed to WhereIn, WhereNotIn or an Update that reads values from another view.
 */
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.DBSchema;
using System;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Core;

public interface IDBOperator<T> : IDBOperator where T : IOperation
{

    SqlView<T> View(string alias);

    /// <summary>
    /// T1 is limited to value types, so string fields cannot use this overload and go through the
    /// string-typed Select below.
    /// </summary>
    IDBOperator<T> Select<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct;
    IDBOperator<T> Select(params Expression<Func<T, string>>[] fileds);
    IDBOperator<T> Select(ITableField[] fileds);
    IDBOperator<T> OrderBy<T1>(Expression<Func<T, T1>> filed, SortType type);

    IDBOperator<T> Count(ITableField field);
    IDBOperator<T> Count();

    IDBOperator<T> Paging(int pageIndex, int pageSize);
    IDBOperator<T> Delete();
    IDBOperator<T> Insert<T1>(Expression<Func<T, T1>> filed, T1 value);
    IDBOperator<T> Update<T1>(Expression<Func<T, T1>> filed, T1 value);
    /// <summary>
    /// Takes the new value from the viewField column of another view instead of from a constant.
    /// </summary>
    IDBOperator<T> Update<T1>(Expression<Func<T, T1>> filed, SqlView view, string viewField);
    /// <summary>
    /// Like the overload above, but the view is matched to this table by comparing leftFiled with
    /// the view's rightField column.
    /// </summary>
    IDBOperator<T> Update<T1>(Expression<Func<T, T1>> filed, SqlView view, string valueField, Expression<Func<T, T1>> leftFiled, string rightField);
    /// <summary>
    /// The fullest form, where the caller also picks the join type and the comparison operator
    /// between leftFiled and rightField.
    /// </summary>
    IDBOperator<T> Update<T1>(Expression<Func<T, T1>> filed, SqlView view, string valueField, JoinType joinType, Expression<Func<T, T1>> leftFiled, OperatorType op, string rightField);
    IDBOperator<T> Where(Expression<Func<T, bool>> expression);

    IDBOperator<T> WhereIn<T1>(Expression<Func<T, T1>> filed, SqlView view);
    IDBOperator<T> WhereNotIn<T1>(Expression<Func<T, T1>> filed, SqlView view);
}
public interface IDBOperator
{
    IDBSession DbSession { get; }

    string Key { set; get; }
    /// <summary>
    /// The caller supplies defaultValue and chooses the result type T.
    /// </summary>
    T Execute<T>(T defaultValue = default(T));
    SqlView View(string alias);

    /// <summary>
    /// Overloads that take a schedule or a single DateTime in place of running at once; each
    /// returns an int.
    /// </summary>
    int ExecuteAt(ITimerSchedule schedule, bool drop = true, bool enable = true, bool selfDestruct = false);

    int ExecuteAt(ITimerSchedule schedule, bool selfDestruct);
    int ExecuteAt(DateTime time, bool selfDestruct = false);

    IDBOperator Select(params ITableField[] fileds);
    /// <summary>
    /// offset defaults to 0, so Limit(10) asks for the first ten rows, while Paging works in page
    /// numbers and sizes.
    /// </summary>
    IDBOperator Limit(int length, int offset = 0);

    IDBOperator Paging(int pageIndex, int pageSize);
    IDBOperator Delete();

    IDBOperator Count(ITableField field = null);
    IDBOperator Insert(ITableField field, object value);
    IDBOperator Update(ITableField field, object value);
    /// <summary>
    /// gLogic and group name a condition group and how it joins the rest of the filter, and logic
    /// joins this condition inside that group.
    /// </summary>
    IDBOperator Where(LogicType gLogic, string group, LogicType logic, ITableField field, OperatorType op, object value);
    IDBOperator Where(LogicType logic, ITableField field, OperatorType op, object value);
    IDBOperator Where(LogicType gLogic, string group, ITableField field, OperatorType op, object value);
    IDBOperator Where(LogicType gLogic, string group, ITableField field, object value);
    IDBOperator Where(IExpression expression);
    IDBOperator Where(ITableField field, OperatorType op, object value);
    IDBOperator Where(ITableField field, object value);
    IDBOperator WhereExists(IExpression expression);
    IDBOperator WhereIn(LogicType logic, ITableField field, SqlView view);
    IDBOperator WhereIn(ITableField field, SqlView view);
    IDBOperator WhereNotExists(IExpression expression);
    IDBOperator WhereNotIn(LogicType logic, ITableField field, SqlView view);
    IDBOperator WhereNotIn(ITableField field, SqlView view);
    IDBOperator OrderBy(params SortCondition[] conditions);

}
