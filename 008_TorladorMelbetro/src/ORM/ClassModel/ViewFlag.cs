using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.ClassModel;

/// <summary>
/// 字段特性标识
/// </summary>
[BitEnum("字段特性标识,用于控制页面展示与操作权限,与数据库创建无关")]
public enum ViewFlag
{
    [Text("无", LangCode.ZH_CHS)]
    None                =  0,
    /// <summary>
    /// Default shares 0x2 with CanRead, so Default means readable only.
    /// </summary>
    [Text("默认特性", LangCode.ZH_CHS)]
    Default             =  0x00000002,
    /// <summary>
    /// MetaField is 0x1, smaller than Default, so flags are not listed in value order.
    /// </summary>
    [Text("元数据字段", LangCode.ZH_CHS)]
    MetaField           =  0x00000001,
    [Text("可读", LangCode.ZH_CHS)]
    CanRead             =  0x00000002,
    [Text("可写", LangCode.ZH_CHS)]
    CanWrite            =  0x00000004,
    [Text("明细状态可见", LangCode.ZH_CHS)]
    VisbileOnDetail     =  0x00000008,
    /// <summary>
    /// Visible and hidden flags are separate bits, so a field may carry both; a caller decides
    /// which wins.
    /// </summary>
    [Text("列表状态可见", LangCode.ZH_CHS)]
    VisbileOnList       =  0x00000010,
    [Text("明细中隐藏", LangCode.ZH_CHS)]
    HiddenOnDetail      =  0x00000020,
    [Text("列表中隐藏", LangCode.ZH_CHS)]
    HiddenOnList        =  0x00000040,
}
