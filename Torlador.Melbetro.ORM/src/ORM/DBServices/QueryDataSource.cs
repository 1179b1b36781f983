/*
 * Describes which model type, columns and table-name suffixes a query reads. Callers either pass
 * columns directly or pass identifiers that GetTableFields resolves against the model's
 * TableSchema; the generic form takes the model type from T. Whenever columns are chosen from the
 * schema, redundant, encrypted, secret, non-existent and Text columns are left out.
 */
using System.Linq;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBSchema;

namespace Torlador.Melbetro.ORM.DBServices;

public class QueryDataSource : IQueryDataSource
{
    public IDBSession DBSession { get; protected set; }
    public virtual IMyType ModelType { get; protected set; }
    public virtual string[] TableNameSuffix { get; protected set; }
    public virtual ITableField[] SelectFields { get; protected set; }

    /// <summary>
    /// Leaves SelectFields and TableNameSuffix null.
    /// </summary>
    public QueryDataSource(IDBSession dbSession, IMyType modelType)
    {
        DBSession = dbSession;
        ModelType = modelType;
    }

    public QueryDataSource(IDBSession dBSession, IMyType modelType, ITableField[] selectFields, params string[] tableNameSuffix)
    {
        DBSession = dBSession;
        ModelType = modelType;
        SelectFields = selectFields;
        TableNameSuffix = tableNameSuffix;
    }

    protected QueryDataSource(IDBSession dBSession, IMyType modelType, NameObfuscateType obfuscateType, string[] selectFields, params string[] tableNameSuffix)
    {
        DBSession = dBSession;
        ModelType = modelType;
        // ModelType is assigned first because GetTableFields reads the schema through it.
        SelectFields = GetTableFields(obfuscateType, selectFields);
        TableNameSuffix = tableNameSuffix;
    }

    protected ITableField[] GetTableFields(NameObfuscateType obfuscateType, params string[] fieldNames)
    {
        // Null or empty names yield an empty array, not every column.
        var rt = new ITableField[] { };
        if (fieldNames == null || fieldNames.Length <= 0)
        {
            return rt;
        }
        switch (obfuscateType)
        {
            case NameObfuscateType.None:
                {
                    rt = ModelType.GetTableSchema().Columns.Where(p => fieldNames.Contains(p.ColumnAlias) && p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
                    break;
                }
            case NameObfuscateType.HashCode:
                {
                    rt = ModelType.GetTableSchema().Columns.Where(p => fieldNames.Contains(p.HashCode) && p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
                    break;
                }
            case NameObfuscateType.ShortCode:
                {
                    rt = ModelType.GetTableSchema().Columns.Where(p => fieldNames.Contains(p.ShortCode) && p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
                    break;
                }
            case NameObfuscateType.IndexCode:
                {
                    rt = ModelType.GetTableSchema().Columns.Where(p => fieldNames.Contains(p.IndexCode) && p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
                    break;
                }
            case NameObfuscateType.DynamicCode:
                {
                    rt = ModelType.GetTableSchema().Columns.Where(p => fieldNames.Contains(p.DynamicCode) && p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
                    break;
                }
            default:
                {
                    rt = ModelType.GetTableSchema().Columns.Where(p => fieldNames.Contains(p.ColumnAlias) && p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
                    break;
                }
        }
        return rt;
    }
}

public class QueryDataSource<T> : QueryDataSource, IQueryDataSource<T> where T : IOperation, new()
{
    /// <summary>
    /// The model type comes from MyType.GetType&lt;T&gt;(false), and every eligible column of its
    /// schema is selected.
    /// </summary>
    public QueryDataSource(IDBSession dBSession, params string[] tableNameSuffix) : base(dBSession, MyType.GetType<T>(false))
    {
        SelectFields = ModelType.GetTableSchema().Columns.Where(p => p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
        TableNameSuffix = tableNameSuffix;
    }

    public QueryDataSource(IDBSession dBSession, NameObfuscateType obfuscateType, string[] selectFields, params string[] tableNameSuffix) : base(dBSession, MyType.GetType<T>(false))
    {
        // Null or empty selectFields select every eligible column here, whereas GetTableFields
        // would return an empty array.
        if (selectFields == null || selectFields.Length == 0)
        {
            SelectFields = ModelType.GetTableSchema().Columns.Where(p => p.IsRedundance == false && p.IsEncrypted == false && p.IsSecret == false && p.ColumnExist != ColumnExistState.NotExists && p.DataType != BaseDataType.Text).Select(p => p).ToArray();
        }
        else
        {
            SelectFields = GetTableFields(obfuscateType, selectFields);
        }
        TableNameSuffix = tableNameSuffix;
    }
}
