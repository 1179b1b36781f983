/*
 * Service that picks a DB session, table name or table-name suffix for a data object.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.ORM.Core;

public interface IDivisionTableRouteService : IService
{
    IDBSession GetDBSession(IOperation data);

    string GetTableName(IOperation data);

    string GetTableNameSuffix(IOperation data);
}
