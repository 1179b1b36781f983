using System;

using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.BizModel;

/// <summary>
/// Common shape of a stored business record with id, audit fields, flag and project.
/// </summary>
public interface IBizObject : IOperation
{
    /// <summary>
    /// 记录的唯一编号
    /// </summary>
    long Id { get; set; }

    /// <summary>
    /// 创建者
    /// </summary>
    string? Creator { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    DateTime CreateTime { get; set; }

    /// <summary>
    /// 修改者
    /// </summary>
    string? Modifier { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    DateTime ModifyTime { get; set; }

    /// <summary>
    /// 标识
    /// </summary>
    int Flag { get; set; }

    /// <summary>
    /// 项目编号
    /// </summary>
    string? ProjectId { get; set; }

    /// <summary>
    /// Kept as given; its content is set and read outside this contract.
    /// </summary>
    string? InnerSignature { get; set; }
}
