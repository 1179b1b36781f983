using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.Text.Json.Serialization;

namespace Torlador.PelroLix.UnionApp;

/// <summary>
/// 关联授权状态
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum UnionAppStatus
{
    /// <summary>
    /// 系统异常
    /// </summary>
    [Text("系统异常", LangCode.zh)]
    Abnormal = -3,

    /// <summary>
    /// 授权过期
    /// </summary>
    [Text("授权过期", LangCode.zh)]
    Expired = -2,

    /// <summary>
    /// 已拒绝
    /// </summary>
    [Text("已拒绝", LangCode.zh)]
    Denied = -1,

    /// <summary>
    /// 待授权
    /// </summary>
    [Text("待授权", LangCode.zh)]
    NoAuthorization = 0,

    /// <summary>
    /// 授权审核中
    /// </summary>
    [Text("授权审核中", LangCode.zh)]
    Authorizing = 1,

    /// <summary>
    /// 已授权
    /// </summary>
    [Text("已授权", LangCode.zh)]
    Available = 2
}
