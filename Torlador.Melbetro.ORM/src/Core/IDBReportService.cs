/*
 * Declares a chainable report builder over several views. It selects, joins, groups, orders, pages
 * and unions SqlView sources, then runs through Execute into typed models or a DataTable.
 */
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.BizModel;
using System;
using System.Data;
using System.Linq.Expressions;

namespace Torlador.Melbetro.Core;

public interface IDBReportService
{
    IDBReportService Select(params string[] fileds);
    IDBReportService Select(string filed, string alias = null, bool distinct = false);
    /// <summary>
    /// Each Join is followed by On calls that state how the two views match.
    /// </summary>
    IDBReportService Join(SqlView left, JoinType type, SqlView right, string alias);

    IDBReportService On(string leftField, OperatorType op, string rightField);

    /// <summary>
    /// Typed form of On, with each side's field picked by a lambda over its own model type.
    /// </summary>
    IDBReportService On<T1, T2>(Expression<Func<T1, Object>> leftField, OperatorType op, Expression<Func<T2, Object>> rightField)
        where T1 : IOperation, new()
        where T2 : IOperation, new();

    IDBReportService GroupBy(string filed, string alias);

    IDBReportService OrderBy(string filed, SortType type);

    T[] Execute<T>() where T : IOperation, new();
    DataTable Execute(DataTable defaultValue = null);
    IDBReportService Paging(int pageIndex, int pageSize);

    SqlView View(string alias);
    SqlView<T> View<T>(string alias) where T : IOperation, new();
    IDBReportService Union(params SqlView[] viewList);
    IDBReportService Union<T>(params SqlView<T>[] viewList) where T : IOperation, new();

    /// <summary>
    /// Clears the built state so the same instance can start a new report.
    /// </summary>
    void Reset();
}
