/*
 * Paging request: page index and size, with optional filter expression and sort conditions.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.ORM.Core;

public interface IPagingQueryOption
{
    int PageIndex { get; }

    int PageSize { get; }

    IExpression? WhereConditions { get; }

    SortCondition[]? SortConditions { get; }
}
