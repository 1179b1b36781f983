/*
 * Table index described by its name, fields, kind and storage method; SetNameAndField sets the
 * name and the fields together.
 */
using System;

namespace Torlador.Melbetro.ORM.DBSchema;

public interface ITableIndex
{
    bool IsComposite { get; }

    string Name { get; }

    string[] Fileds { get; }

    TableIndexType Type { get; }

    TableIndexUsing Using { get; }

    void SetNameAndField(string name, params string[] fields);
}

public enum TableIndexType
{
    Normal = 0,

    /// <summary>
    /// Unique索引
    /// </summary>
    Unique = 1,

    /// <summary>
    /// Fulltext全文索引
    /// </summary>
    FullText = 2,
}

/// <summary>
/// Index storage method; BTree (0) is the enum's default value.
/// </summary>
public enum TableIndexUsing
{
    BTree = 0,
    Hash = 1,
}
