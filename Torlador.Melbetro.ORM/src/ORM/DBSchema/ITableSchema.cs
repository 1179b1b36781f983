/*
 * Schema for one table or view: its owner, table, key and id fields, columns and indexes.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface ITableSchema
{
    /// <summary>
    /// 表或视图的所有者(业务模型或插件)
    /// </summary>
    IMyType Owner { get; }

    ITable Table { get; }
    ITableField KeyField { get; }
    ITableField IdField { get; }


    ITableField[] Columns { get; }
    ITableIndex[] IndexList { get; }
}
