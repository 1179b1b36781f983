using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.Core;

/// <summary>
/// What a query reads: session, model, split table suffixes and selected fields.
/// </summary>
public interface IQueryDataSource
{
    IDBSession DBSession { get; }

    IMyType ModelType { get; }

    /// <summary>
    /// Several suffixes let a query span several split tables.
    /// </summary>
    string[] TableNameSuffix { get; }

    ITableField[] SelectFields { get; }
}
