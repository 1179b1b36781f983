using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ORM.ClassModel;

/// <summary>
/// 字段特性标识
/// </summary>
[BitEnum("字段特性标识,用于控制页面展示与操作权限,与数据库创建无关")]
public enum ViewFlag
{
    [Text("无", LangCode.zh_CN)]
    None                =  0,
    /// <summary>
    /// Default shares 0x2 with CanRead, so Default means readable only.
    /// </summary>
    [Text("默认特性", LangCode.zh_CN)]
    Default             =  0x00000002,
    /// <summary>
    /// MetaField is 0x1, smaller than Default, so flags are not listed in value order.
    /// </summary>
    [Text("元数据字段", LangCode.zh_CN)]
    MetaField           =  0x00000001,
    [Text("可读", LangCode.zh_CN)]
    CanRead             =  0x00000002,
    [Text("可写", LangCode.zh_CN)]
    CanWrite            =  0x00000004,
    [Text("明细状态可见", LangCode.zh_CN)]
    VisbileOnDetail     =  0x00000008,
    /// <summary>
    /// Visible and hidden flags are separate bits, so a field may carry both; a caller decides
    /// which wins.
    /// </summary>
    [Text("列表状态可见", LangCode.zh_CN)]
    VisbileOnList       =  0x00000010,
    [Text("明细中隐藏", LangCode.zh_CN)]
    HiddenOnDetail      =  0x00000020,
    [Text("列表中隐藏", LangCode.zh_CN)]
    HiddenOnList        =  0x00000040,
    [Text("唯一", LangCode.zh_CN)]
    Unique              =  0x00000080,
    [Text("不可选择", LangCode.zh_CN)]
    UnSelected          =  0x00000100,
    [Text("新建时不可用", LangCode.zh_CN)]
    UnNewable           =  0x00000200,
    [Text("业务访问令牌", LangCode.zh_CN)]
    BizAccessToken      =  0x00000400,
    /// <summary>
    /// Every flag above; a property with no PropertyViewAttribute counts as All.
    /// </summary>
    [Text("全部", LangCode.zh_CN)]
    All                 =  0x000007FF,
    [Text("仅所有者可见", LangCode.zh_CN)]
    Owner               =  0x00000800,
    [Text("共享", LangCode.zh_CN)]
    Share               =  0x00001000,
    // the names the ClientLogger plug-in's (012) models use: a list column, written in forms, searched on; the
    // default/list/detail views; the admin list reads the default view and the saved fields
    Column              =  CanRead | VisbileOnList,
    列表视图            =  CanRead | VisbileOnList,
    详情视图            =  CanRead | VisbileOnDetail,
    DefaultViewAndDefaultSaveLoad = Default | CanWrite,
}
