using System;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.ORM.DBSchema;

/// <summary>
/// View column with its source model, field and join fields.
/// </summary>
public interface IViewField : ITableField
{
    /// <summary>
    /// Merge or extend decides how the field relates to its source field.
    /// </summary>
    FieldMode FieldMode { get; }

    /// <summary>
    /// 来自哪个模型的那个字段
    /// 数据库插件通常无法知道数据更换的来源，但是模型的解析提供了这种能力
    /// Distinct(string from.ClassName.FileName)
    /// </summary>
    string? FromField { get; }

    /// <summary>
    /// 完整的模型类名
    /// 专供数据库插件创建视图的时候使用
    /// 业务层不太会用到
    /// </summary>
    Type? FromModel { get; }

    /// <summary>
    /// *****只在JoinView里使用
    /// 通过外键关联的字段（左)
    /// 专供数据库插件创建视图的时候使用
    /// 业务层不太会用到
    /// Distinct
    /// </summary>
    string? FromFkField { get; }

    /// <summary>
    /// *****只在JoinView里使用
    /// 模型外键连接时，右侧模型的连接数据取值字段
    /// 专供数据库插件创建视图的时候使用
    /// 业务层不太会用到
    /// </summary>
    string? OnField { get; }

    /// <summary>
    /// Operator used when the view compares this field.
    /// </summary>
    OperatorType OperatorType { get; }
}
