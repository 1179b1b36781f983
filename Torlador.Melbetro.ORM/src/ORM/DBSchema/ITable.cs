using System;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.ORM.DBSchema;
/// <summary>
/// Table or view description: names, codes, key columns and default deletion mode.
/// </summary>
public interface ITable
{
    /// <summary>
    /// Settable so the schema step can record whether the table has been created.
    /// </summary>
    bool TableExists { get; set; }

    string Caption { get; }

    string Name { get; }

    /// <summary>
    /// Inner name stands beside Name so code can switch naming without changing callers.
    /// </summary>
    string InnerName { get; }

    string HashCode { get; }

    string ShortCode { get; }

    /// <summary>
    /// Chooses how names are obscured when records are turned into JSON.
    /// </summary>
    NameObfuscateType ObfuscateType { get; }

    DbObjectType ObjectType { get; }

    bool IsView { get; }

    /// <summary>
    /// Names of the columns holding the id, key and title, read by GetId, GetKey and GetTitle.
    /// </summary>
    string IdColumn { get; set; }

    string KeyColumn { get; set; }

    string TitleColumn { get; set; }

    string TokenPrefix { get; set; }

    /// <summary>
    /// Used when a delete does not say which deletion mode to apply.
    /// </summary>
    DeleteType DefaultDeleteType { get; }
}

/// <summary>
/// One column or property of a table or view, with its names, codes, type and constraints.
/// </summary>
public interface ITableField
{
    /// <summary>
    /// table的引用写法
    /// 当同一物理表建立了视图，且表和视图的字段列表都是全字段时
    /// 如果不用此属性，则数据库会无法确定具体的字段来源，会报错
    /// </summary>
    string TableName { get; }

    /// <summary>
    /// 属性/列引用时的别名枚举，如果不使用别名，优先使用列名
    /// 适用场景：联合查询时有两个列名相同的数据
    /// </summary>
    string ColumnAlias { get; }

    /// <summary>
    /// 属性/列外部名称，因为既有属性也有列名
    /// </summary>
    string? ColumnName { get; }

    /// <summary>
    /// 属性/列的内部名称
    /// 内部名称旨在使用同一套程序通过不配置列名判断是否使用属性的原始名称或者简短编号
    /// 详见XDictionary|XFlatObject|XCommand
    /// </summary>
    string InnerColumnName { get; }

    string HashCode { get; }

    string ShortCode { get; }

    /// <summary>
    /// 索引标识
    /// </summary>
    string IndexCode { get; }

    /// <summary>
    /// 动态编码
    /// </summary>
    string DynamicCode { get; }

    /// <summary>
    /// 字段在模型中的序号
    /// </summary>
    int ColumnIndex { get; }

    /// <summary>
    /// 说明
    /// </summary>
    string Caption { get; }

    /// <summary>
    /// 此属性是否对应数据库列是否已创建
    /// </summary>
    ColumnExistState ColumnExist { get; set; }

    /// <summary>
    /// 是否是视图字段
    /// </summary>
    bool IsViewField { get; }

    /// <summary>
    /// 是否是冗余
    /// </summary>
    bool IsRedundance { get; }

    /// <summary>
    /// 是否加密
    /// </summary>
    bool IsEncrypted { get; }

    /// <summary>
    /// 隐私数据
    /// </summary>
    bool IsSecret { get; }

    /// <summary>
    /// 常规类型长度
    /// </summary>
    int Length { get; set; }

    /// <summary>
    /// 小数点位数，目前只适用于numeric类型,暂时不含时间类型
    /// </summary>
    int Scale { get; }

    /// <summary>
    /// Fractional second precision for time values, kept apart from Scale.
    /// </summary>
    int PrecisionMS { get; }

    /// <summary>
    /// 指出当前属性是否支持唯一性约束
    /// </summary>
    bool Unique { get; }

    /// <summary>
    /// 指出当前属性字段不为空时是否抛出异常
    /// </summary>
    bool NotNull { get; }

    /// <summary>
    /// Null when the field has no default.
    /// </summary>
    object? DefaultValue { get; }

    /// <summary>
    /// 备注信息
    /// </summary>
    string Remark { get; set; }

    /// <summary>
    /// 数据类型
    /// </summary>
    BaseDataType DataType { get; }

    /// <summary>
    /// 取得属性标记
    /// </summary>
    /// <returns></returns>
    T? GetAttribute<T>() where T : PropertyBaseAttribute;

    /// <summary>
    /// 取得属性标记
    /// </summary>
    /// <returns></returns>
    T? GetOwnerCustomerAttribute<T>() where T : Attribute;

    /// <summary>
    /// 取得数据类型属性标记
    /// </summary>
    /// <returns></returns>
    T? GetDataTypeAttribute<T>() where T : TableFieldAttribute;

    /// <summary>
    /// Reads the field value from an object, with an optional index as for indexed properties.
    /// </summary>
    object? GetValue(object? obj, object?[]? index);

    /// <summary>
    /// 重置长度
    /// </summary>
    /// <param name="value"></param>
    void ResetLength(int value);
}
