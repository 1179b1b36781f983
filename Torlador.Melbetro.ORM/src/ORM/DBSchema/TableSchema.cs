/*
 * Builds one table's column and index metadata from its field descriptors and answers lookups by
 * column name or alias. The constructor hands the fields to AddColumns, which renders template
 * format strings for redundant fields, collects index attributes and fills the case-insensitive
 * name and alias maps, reporting duplicates through ExceptionHook. It then sorts the columns by
 * ColumnIndex and resolves the id and key fields from the table's column names. All of this runs
 * once, inside the constructor; later calls only read what it filled.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Hook;

namespace Torlador.Melbetro.ORM.DBSchema;

[Serializable]
public class TableSchema : ITableSchema
{
    [XmlIgnore()]
    public IMyType Owner { get; private set; }
    private ITable _table;
    public ITable Table { get => _table; private set => _table = value; }
    public ITablePartitioner TablePartitioner { get; private set; }
    public IDivisionTableRoute DivisionTableRoute { get; private set; }
    public ITableField KeyField { get; private set; }
    public ITableField IdField { get; private set; }
    /// <summary>
    /// ToArray copies the list on each read, so changing the returned array does not change the
    /// schema.
    /// </summary>
    public ITableField[] Columns => _columns.ToArray();
    public ITableIndex[] IndexList => _index_list.ToArray();
    private List<ITableField> _columns = new List<ITableField>();
    private List<ITableIndex> _index_list = new List<ITableIndex>();
    #region 加快查询的查询表
    /// <summary>
    /// Lower-cased column name, and lower-cased alias, to field; the first field added under a key
    /// keeps it.
    /// </summary>
    private ConcurrentDictionary<string, ITableField> _colsMap_colName = new ConcurrentDictionary<string, ITableField>();
    private ConcurrentDictionary<string, ITableField> _colsMap_colAlias = new ConcurrentDictionary<string, ITableField>();
    #endregion

    public TableSchema(ITable table, ITablePartitioner tablePartitioner, IDivisionTableRoute divisionTableRoute, IMyType owner, params ITableField[] fields)
    {
        _table = table;
        TablePartitioner = tablePartitioner;
        DivisionTableRoute = divisionTableRoute;
        Owner = owner;
        // _table must be set before this call, because AddColumns reads Table for template values
        // and in PredicateKeys.
        AddColumns(fields);
    }

    private void AddColumns(params ITableField[] fields)
    {
        // Fetched once per call and used only for redundant fields with template format strings.
        var textEngine = ServicesContainer.GetService<ITextTemplateEngineService>();
        foreach (var field in fields)
        {
            if (field != null)
            {
                if (field.IsRedundance)
                {
                    var attr = (RedundancePropertyAttribute)field;
                    if(!string.IsNullOrEmpty(attr.FormatString) && attr.IsTemplateString)
                    {
                        // Keys come from nameof, so templates refer to TitleColumn, TokenPrefix,
                        // IdColumn and KeyColumn; values are the table's current settings.
                        var prop = new JsonObject
                        {
                            { nameof(_table.TitleColumn), Table.TitleColumn},
                            { nameof(_table.TokenPrefix), Table.TokenPrefix},
                            { nameof(_table.IdColumn), Table.IdColumn },
                            { nameof(_table.KeyColumn), Table.KeyColumn }
                        };
                        var format = textEngine.RenderTextTemplate(attr.FormatString, prop , TemplateFormat.Double);
                        // An empty render is reported with S2117 and the original format string is
                        // kept; otherwise the rendered text replaces it.
                        if (string.IsNullOrEmpty(format))
                        {
                            new ExceptionHook<MetaCodes>(
                             MetaCodes.S2117,
                             new string[] { Owner.Owner.FullName, field.ColumnName, attr.FormatString }
                            ).Submit(OperationType.CommitAndError, LogSource.System);
                        }
                        else
                        {
                            attr.SetFormatString(format);
                        }
                    }
                }

                var indexAttr = field.GetAttribute<TableIndexAttribute>();
                if (indexAttr != null)
                {
                    // Composite indexes keep their own names and fields; a single-column index is
                    // named "idx_" plus ColumnName, e.g. "idx_userid".
                    if(!indexAttr.IsComposite)
                    {
                        indexAttr.SetNameAndField("idx_" + field.ColumnName, field.ColumnName);
                    }
                    // Collected before the alias check below, so a field skipped there still
                    // leaves its index in IndexList.
                    _index_list.Add(indexAttr);
                }
                // A field whose lower-cased alias is already an alias key is reported and
                // skipped entirely. Columns read from the database have no alias and are all kept.
                if (!string.IsNullOrEmpty(field.ColumnAlias) && _colsMap_colAlias.ContainsKey(field.ColumnAlias.ToLower()))
                {
                    new ExceptionHook<MetaCodes>(
                             MetaCodes.S2007,
                             new string[] { Owner.Owner.FullName, field.ColumnName }
                            ).Submit(OperationType.CommitAndError, LogSource.System);
                    continue;
                }
                else
                {
                    _colsMap_colAlias.TryAdd(field.ColumnAlias.ToLower(), field);
                }
                // A repeated column name is reported with S2008, but name lookups keep returning
                // the first field; if the hook returns, the repeat is still added to _columns.
                if (!_colsMap_colName.ContainsKey(field.ColumnName.ToLower()))
                {
                    _colsMap_colName.TryAdd(field.ColumnName.ToLower(), field);
                }
                else
                {
                    new ExceptionHook<MetaCodes>(
                             MetaCodes.S2008,
                             new string[] { Owner.Owner.FullName, field.ColumnName }
                            ).Submit(OperationType.CommitAndError, LogSource.System);
                }

                _columns.Add(field);
            }
        }
        // List.Sort is not stable, so fields with equal ColumnIndex may end up in any order.
        _columns.Sort(TableFieldCompare);
        PredicateKeys();
    }

    public bool IsKeyField(ITableField field)
    {
        // Compares references, so only the exact instances chosen by PredicateKeys match.
        return KeyField == field || IdField == field;
    }

    private int TableFieldCompare(ITableField x, ITableField y)
    {
        if (x == null)
        {
            return -1;
        }
        else if (y == null)
        {
            return 1;
        }
        else
        {
            // Subtracts the indexes: 3 and 5 give -2, so the lower index sorts first.
            return x.ColumnIndex - y.ColumnIndex;
        }
    }

    public ITableField GetColumn(string name)
    {
        // Names are tried before aliases, ignoring case, so a column whose name equals another's
        // alias is found by name. Returns null when neither matches; name must be non-null.
        if (_colsMap_colName.ContainsKey(name.ToLower()))
        {
            return _colsMap_colName[name.ToLower()];
        }
        else if (_colsMap_colAlias.ContainsKey(name.ToLower()))
        {
            return _colsMap_colAlias[name.ToLower()];
        }
        else
        {
            return null;
        }
    }

    private void PredicateKeys()
    {
        if (Table == null)
        {
            return;
        }
        // Trimmed, lower-cased names; on repeats the first column in sorted order wins.
        var dic = new ConcurrentDictionary<string, ITableField>();
        foreach (var col in _columns)
        {
            if (col != null)
            {
                if (!dic.ContainsKey(col.ColumnName.ToLower().Trim()))
                {
                    dic.TryAdd(col.ColumnName.ToLower().Trim(), col);
                }
            }
        }
        // IdField and KeyField stay null when the configured name is empty or matches no column;
        // an IdColumn of " Id " matches a column named "id".
        if (!string.IsNullOrEmpty(Table.IdColumn) && dic.ContainsKey(Table.IdColumn.ToLower().Trim()))
        {
            IdField = dic[Table.IdColumn.ToLower().Trim()];
        }
        if (!string.IsNullOrEmpty(Table.KeyColumn) && dic.ContainsKey(Table.KeyColumn.ToLower().Trim()))
        {
            KeyField = dic[Table.KeyColumn.ToLower().Trim()];
        }
    }
}
