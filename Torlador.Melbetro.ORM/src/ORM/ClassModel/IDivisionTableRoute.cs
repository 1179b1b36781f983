/*
 * A route that, given a data object, picks its DB session, table name or table-name suffix.
 * Pattern tells which of these apply, and TableRouteService is the service offering the same three
 * lookups.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.ORM.ClassModel;

public interface IDivisionTableRoute
{
    IDivisionTableRouteService TableRouteService { get; }

    string Text { get; }

    DivisionPattern Pattern { get; }

    IDBSession GetDBSession(IOperation data);

    string GetTableName(IOperation data);

    string GetTableNameSuffix(IOperation data);
}
