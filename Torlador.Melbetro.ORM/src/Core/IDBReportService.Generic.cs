/*
 * A chainable query-builder contract over entity type T, which must implement IOperation and have
 * a parameterless constructor. Every clause method returns IDBReportService<T>, so selections,
 * aggregates, grouping, ordering, filters and paging can be written as one chained expression
 * before Execute or View ends the chain. Fields are named by lambda selectors over T rather than
 * by strings, and the overloads split on whether the selected member is a string, a value type or
 * boxed to object.
 */
using Torlador.Melbetro.DBServices;
using System;
using System.Data;
using System.Linq.Expressions;
using Torlador.Melbetro.ORM.BizModel;
namespace Torlador.Melbetro.Core
{
    public interface IDBReportService<T> where T : IOperation, new()
    { 
        /// <summary>
        /// Strings and value types go through separate overloads because the generic ones require
        /// T1 : struct; distinct is false unless passed.
        /// </summary>
        IDBReportService<T> Select(Expression<Func<T, string>> filed,
          string alias, bool distinct = false);
        IDBReportService<T> Select<T1>(Expression<Func<T, T1>> filed,
           string alias, bool distinct = false) where T1 : struct;
        IDBReportService<T> Select<T1>(params Expression<Func<T, T1>>[] fileds)
             where T1 : struct;
        /// <summary>
        /// Format overloads take object-returning selectors, so members of mixed types fit in one
        /// params array next to the format string.
        /// </summary>
        IDBReportService<T> SelectFormat(string methodFormat, params Expression<Func<T, object>>[] fileds);
        IDBReportService<T> Select(params Expression<Func<T, string>>[] fileds);
        IDBReportService<T> Sum<T1>(Expression<Func<T, T1>> filed, string alias) where T1 : struct;
        /// <summary>
        /// Count, unlike Sum, Average, Max and Min, puts no struct constraint on T1, and its
        /// distinct flag defaults to true.
        /// </summary>
        IDBReportService<T> Count<T1>(Expression<Func<T, T1>> filed,
           string alias, bool distinct = true);
        IDBReportService<T> Average<T1>(Expression<Func<T, T1>> filed, string alias)
           where T1 : struct;
        IDBReportService<T> Sum<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct;
        IDBReportService<T> Count<T1>(Expression<Func<T, T1>> filed, bool distinct = true);
        IDBReportService<T> Max<T1>(Expression<Func<T, T1>> filed) where T1 : struct;
        IDBReportService<T> Max<T1>(Expression<Func<T, T1>> filed, string name) where T1 : struct;
        IDBReportService<T> Min<T1>(Expression<Func<T, T1>> filed) where T1 : struct;
        IDBReportService<T> Min<T1>(Expression<Func<T, T1>> filed, string name) where T1 : struct;
        IDBReportService<T> Average<T1>(params Expression<Func<T, T1>>[] fileds) where T1 : struct;
       
        /// <summary>
        /// GroupBy and OrderBy accept any T1; OrderBy takes one field per call, each with its own
        /// SortType.
        /// </summary>
        IDBReportService<T> GroupBy<T1>(params Expression<Func<T, T1>>[] fileds);
        IDBReportService<T> GroupBy<T1>(Expression<Func<T, T1>> filed, string alias);
        IDBReportService<T> GroupByFormat(string methodFormat, params Expression<Func<T, object>>[] fileds);
        IDBReportService<T> OrderBy<T1>(Expression<Func<T, T1>> filed, SortType type);
        IDBReportService<T> OrderByFormat(string methodFormat, SortType type, params Expression<Func<T, object>>[] fileds);
        IDBReportService<T> Where(Expression<Func<T, bool>> expression);
        /// <summary>
        /// WhereIn and WhereNotIn test one field against a SqlView rather than a literal list of
        /// values.
        /// </summary>
        IDBReportService<T> WhereIn<T1>(Expression<Func<T, T1>> filed, SqlView view);
        IDBReportService<T> WhereNotIn<T1>(Expression<Func<T, T1>> filed, SqlView view);
        IDBReportService<T> Paging(int pageIndex, int pageSize);
        /// <summary>
        /// T1 must meet the same IOperation and new() constraints as T, so rows can be materialized
        /// as a type other than the one queried; the DataTable overload takes a defaultValue that
        /// is null unless given.
        /// </summary>
        T1[] Execute<T1>()
            where T1 : IOperation, new();
        DataTable Execute(DataTable defaultValue = null);
        SqlView<T> View(string alias);
        void Reset();
    }



}
