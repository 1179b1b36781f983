using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.ORM.BizModel;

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

/// <summary>
/// Data source typed by the model T, whose MyType gives the schema.
/// </summary>
public interface IQueryDataSource<T> : IQueryDataSource where T : IOperation, new()
{
}
