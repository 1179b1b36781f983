/*
 * DBModel and DBModelProperty describe a table and its columns as read from the database, with no
 * class model behind them, through the same model and table interfaces the schema code uses.
 * DBModel holds the table name, an alias, the id, key and title column names and the base class
 * for generated types, and derives a model name from these. DBModelProperty holds one column's
 * name, type, length and caption and maps its BaseDataType to a CLR type. It also builds the
 * matching type attribute, either as an instance or as a CustomAttributeBuilder for emitted types,
 * and reads a column value from an object through a same-named property.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Helpers;
using System.Reflection.Emit;

namespace Torlador.Melbetro.ORM.DBSchema;

[Serializable()]
internal class DBModel : IModel, ITable
{
    /// <summary>
    /// Explicit model name; while empty, ModelName is derived instead.
    /// </summary>
    private string _modelName;
    /// <summary>
    /// Compares the lower-cased table name, so "TORLADOR_SYS_x" and "torlador_sys_x" both count;
    /// Name must be non-null here.
    /// </summary>
    public bool IsSystem => Name.ToLower().StartsWith("torlador_sys");

    public string ModelName
    {
        get
        {
            // An explicitly set name wins. Otherwise the table name passes through
            // StringHelper.CHConvert, or the alias does when the table name is empty. For alias
            // "a" and name "t" the result is CHConvert("t"), while OldName returns "a".
            if (!String.IsNullOrEmpty(_modelName))
            {
                return _modelName;
            }
            return StringHelper.CHConvert(String.IsNullOrEmpty(_tableName) ? _alias : _tableName);
        }
        set => _modelName = value;
    }

    public string TokenPrefix { get; set; } = "";
    public string BaseClass
    {
        get => _baseClass;
        set => _baseClass = value;
    }

    public string OldName
    {
        // Prefers the alias and falls back to the table name, the reverse of ModelName's order;
        // the setter writes the alias.
        get => (string.IsNullOrEmpty(_alias) ? _tableName : _alias);
        set => _alias = value;
    }

    public string Caption
    {
        get => _caption;
        set => _caption = value;
    }

    public string Name
    {
        get => _tableName;
        set => _tableName = value;
    }

    public string InnerName { get; set; }
    public string HashCode { get; set; }
    public string ShortCode { get; set; }
    public NameObfuscateType ObfuscateType { get; set; }
    public bool IsView => ObjectType == DbObjectType.View;
    public DbObjectType ObjectType { get; set; }

    public string IdColumn
    {
        get => _idColumn;
        set => _idColumn = value;
    }

    public string KeyColumn
    {
        get => _keyColumn;
        set => _keyColumn = value;
    }

    public string TitleColumn { get; set; }
    public DeleteType DefaultDeleteType { get; set; }
    public bool TableExists { get; set; }
    /// <summary>
    /// Default base class for generated types; the constructor replaces it only when a non-empty
    /// baseClass is passed.
    /// </summary>
    private string _baseClass = typeof(BizModel.BizObjectBase).FullName;
    private string _alias = "";
    private string _caption = "";
    private string _tableName = "";
    /// <summary>
    /// The constructor assigns idField and keyField unconditionally, so these defaults are always
    /// overwritten, even by null or empty values.
    /// </summary>
    private string _idColumn = "Id";
    private string _keyColumn = "key";

    internal DBModel(string alias, string name, string titleField, string idField, string keyField, string baseClass = null, DbObjectType objectType = DbObjectType.Table)
    {
        // OldName's setter stores the alias, so this fills _alias, not the table name.
        OldName = alias;
        Name = name;
        TitleColumn = titleField;
        IdColumn = idField;
        KeyColumn = keyField;
        ObjectType = objectType;
        if (!String.IsNullOrEmpty(baseClass))
        {
            BaseClass = baseClass;
        }
    }

    /// <summary>
    /// Only changes the stored names; a TableSchema built earlier resolved IdField and KeyField
    /// from the old names in its constructor and keeps them.
    /// </summary>
    public void SetPrimaryColumns(string idField, string keyField)
    {
        IdColumn = idField;
        KeyColumn = keyField;
    }
}

[Serializable()]
internal class DBModelProperty : IModelProperty, ITableField
{
    public bool IsViewField { get; set; }
    private ViewFlag _flag = ViewFlag.Default;
    public ViewFlag PropertyFlag { get => _flag; set => _flag = value; }

    public ColumnExistState ColumnExist
    {
        // Always reports Exists and the setter discards its value, so these columns pass every
        // ColumnExist != NotExists filter in QueryDataSource.
        get => ColumnExistState.Exists;
        set { }
    }

    public string PropertyName => StringHelper.CHConvert(ColumnName);

    Type IModelProperty.ValueType
    {
        get
        {
            // Int maps to int, Numeric to decimal and DateTime to DateTime; Text, String, Char and
            // any other type map to string.
            switch (DataType)
            {
                case BaseDataType.Int:
                    {
                        return typeof(int);
                    }
                case BaseDataType.Numeric:
                    {
                        return typeof(decimal);
                    }
                case BaseDataType.DateTime:
                    {
                        return typeof(DateTime);
                    }
                case BaseDataType.Text:
                    {
                        return typeof(string);
                    }
                default:
                    {
                        return typeof(string);
                    }
            }
        }
    }

    public int ColumnIndex { get; set; }

    #region
    public string TableName { get; set; } = "";

    private string _caption = "";

    public string Caption
    {
        // Falls back to the lower-cased column name when no caption was given.
        get => String.IsNullOrEmpty(_caption) ? ColumnName : _caption;
        set => _caption = value;
    }
    public string ColumnName
    {
        // Stored as given but always read lower-cased, so "UserId" comes back as "userid".
        get => _columnName.ToLower();
        set
        {
            _columnName = value;
        }
    }
    /// <summary>
    /// Stays empty for these columns, so TableSchema's duplicate-alias check never rejects them.
    /// </summary>
    public string ColumnAlias { get; private set; } = "";
    public string InnerColumnName { get; private set; }
    private string _columnName = "";
    public int Length { get; set; } = 10;
    public int Scale { get; set; }
    public int PrecisionMS { get; set; } = 3;
    public bool Unique { get; set; }
    public bool NotNull { get; set; }
    public object DefaultValue { get; set; }
    public BaseDataType DataType { get; set; } = BaseDataType.String;
    public string HashCode { get; private set; }
    public string ShortCode { get; private set; }
    public string IndexCode { get; private set; }
    public string DynamicCode { get; private set; }
    public string Remark { get; set; } = "";

    /// <summary>
    /// Always false, so TableSchema never takes its template path for these columns and the query
    /// filters never drop them as redundant.
    /// </summary>
    public bool IsRedundance => false;
    public bool IsEncrypted { get; internal set; }
    public bool IsSecret { get; internal set; }

    internal DBModelProperty(string columnName, string caption, object defaultValue)
    {
        // Both constructors leave the other settings at their defaults: String type, Length 10,
        // Scale 0, PrecisionMS 3.
        ColumnName = columnName;
        _caption = caption;
        DefaultValue = defaultValue;
    }
    internal DBModelProperty(string columnName, string caption, string title, object defaultValue)
    {
        ColumnName = columnName;
        _caption = caption;
        DefaultValue = defaultValue;
    }
    #endregion

    /// <summary>
    /// Only ColumnName, Caption and ColumnIndex come from this column; every other constructor
    /// argument is a fixed literal, not Length, Scale or NotNull. A DataType outside the six cases
    /// leaves rt null, so the method returns null. T must be assignable from the created attribute,
    /// or the cast throws InvalidCastException.
    /// </summary>
    public T GetDataTypeAttribute<T>() where T : TableFieldAttribute
    {
        IDataType rt = null;
        switch (DataType)
        {
            case BaseDataType.Char:
                {
                    rt = new CharTypeAttribute(ColumnName, Caption, ColumnIndex, "", StringFormatType.None, 1, false, false);
                    break;
                }
            case BaseDataType.DateTime:
                {
                    rt = new DateTimeTypeAttribute(ColumnName, Caption, ColumnIndex, 3, DateTimeDefaultValueTypes.Null, 50, false, false);
                    break;
                }
            case BaseDataType.Int:
                {
                    rt = new IntegerTypeAttribute(ColumnName, Caption, ColumnIndex, 10, 0, false, false, false);
                    break;
                }
            case BaseDataType.Numeric:
                {
                    rt = new NumericTypeAttribute(ColumnName, Caption, ColumnIndex, 10, 2, 0, false, false);
                    break;
                }
            case BaseDataType.String:
                {
                    rt = new StringTypeAttribute(ColumnName, Caption, ColumnIndex, 256, "", StringFormatType.None, false, false);
                    break;
                }
            case BaseDataType.Text:
                {
                    rt = new StringTypeAttribute(ColumnName, Caption, ColumnIndex, 256, "", StringFormatType.None, false, false);
                    break;
                }
        }
        return (T)(object)rt;
    }

    /// <summary>
    /// Argument values come from this column through each attribute's
    /// GetConstructorArgumentsValue(this), and the constructor is found by its
    /// GetConstructorArgumentsType signature. Text maps to TextTypeAttribute here, while String and
    /// any other type fall to StringTypeAttribute, so the result is never null.
    /// </summary>
    public CustomAttributeBuilder GetDataTypeAttributeBuilder()
    {
        CustomAttributeBuilder rt = null;
        switch (DataType)
        {
            case BaseDataType.Char:
                {
                    rt = new CustomAttributeBuilder((typeof(CharTypeAttribute)).GetConstructor(CharTypeAttribute.GetConstructorArgumentsType()), CharTypeAttribute.GetConstructorArgumentsValue(this));
                    break;
                }
            case BaseDataType.DateTime:
                {
                    rt = new CustomAttributeBuilder((typeof(DateTimeTypeAttribute)).GetConstructor(DateTimeTypeAttribute.GetConstructorArgumentsType()), DateTimeTypeAttribute.GetConstructorArgumentsValue(this));
                    break;
                }
            case BaseDataType.Int:
                {
                    rt = new CustomAttributeBuilder((typeof(IntegerTypeAttribute)).GetConstructor(IntegerTypeAttribute.GetConstructorArgumentsType()), IntegerTypeAttribute.GetConstructorArgumentsValue(this));
                    break;
                }
            case BaseDataType.Numeric:
                {
                    rt = new CustomAttributeBuilder((typeof(NumericTypeAttribute)).GetConstructor(NumericTypeAttribute.GetConstructorArgumentsType()), NumericTypeAttribute.GetConstructorArgumentsValue(this));
                    break;
                }
            case BaseDataType.Text:
                {
                    rt = new CustomAttributeBuilder((typeof(TextTypeAttribute)).GetConstructor(TextTypeAttribute.GetConstructorArgumentsType()), TextTypeAttribute.GetConstructorArgumentsValue(this));
                    break;
                }
            default:
                {
                    rt = new CustomAttributeBuilder((typeof(StringTypeAttribute)).GetConstructor(StringTypeAttribute.GetConstructorArgumentsType()), StringTypeAttribute.GetConstructorArgumentsValue(this));
                    break;
                }
        }
        return rt;
    }

    /// <summary>
    /// Always null, so TableSchema.AddColumns registers no index for these columns.
    /// </summary>
    public T GetAttribute<T>() where T : PropertyBaseAttribute
    {
        return null;
    }

    public T GetOwnerCustomerAttribute<T>() where T : Attribute
    {
        return null;
    }

    public void ResetLength(int value)
    {
        Length = value;
    }

    /// <summary>
    /// A column read from the database has no model property; the value is read from the object's
    /// property of the same name, ignoring case.
    /// </summary>
    public object? GetValue(object? obj, object?[]? index)
    {
        // Returns null when obj is null or has no matching public instance property; index is
        // passed through for indexed properties.
        return obj?.GetType().GetProperty(ColumnName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)?.GetValue(obj, index);
    }
}
