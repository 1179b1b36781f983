using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi;

/// <summary>
/// 接口访问级别
/// </summary>
public enum ApiAccessLevel
{
    /// <summary>
    /// 无
    /// </summary>
    [Text("无")]
    None = 0,

    /// <summary>
    /// 共用访问
    /// </summary>
    [Text("共用访问")]
    Public = 1,
    /// <summary>
    /// C端用户
    /// </summary>
    [Text("C端用户")]
    Member = 2,

    /// <summary>
    /// 商户端
    /// </summary>
    [Text("商户端")]
    Console = 3,
    /// <summary>
    /// 平台端
    /// </summary>
    [Text("平台端")]
    Admin = 4,
    /// <summary>
    /// SDK客户端
    /// </summary>
    [Text("SDK客户端")]
    OpenApi = 5,
    /// <summary>
    /// 受保护的访问 (Developer plug-in (014) pages)
    /// </summary>
    [Text("受保护访问")]
    Protect = 6,
    /// <summary>
    /// 私有访问 (Developer plug-in (014) controller rows)
    /// </summary>
    [Text("私有访问")]
    Private = 7,
    // the names the Account plug-in (010) uses for the levels of member, merchant (console) and admin requests
    MemberRequest = Member,
    MerchantRequest = Console,
    AdminRequest = Admin,
    // the names the Admin plug-in (011) uses: its internal management APIs, the system managers' APIs
    API_INTERNAL = Private,
    Manager = Admin
}

/// <summary>
/// 接口访问范围
/// </summary>
public enum ApiAccessScope
{
    /// <summary>
    /// 互联网访问
    /// </summary>
    [Text("互联网访问")]
    Internet = 0,
    /// <summary>
    /// 内部访问
    /// </summary>
    [Text("内网访问")]
    Internal = 1,
    /// <summary>
    /// 绑定指定IP范围
    /// </summary>
    [Text("绑定指定IP范围")]
    BindIpScope = 2,
    // the name the Developer plug-in (014) uses for a controller with no scope attribute
    Manage = Internal,
    // the name the Admin plug-in (011) uses for an API reachable from anywhere
    Global = Internet,
}

/// <summary>
/// 接口上传状态
/// </summary>
public enum ApiLogStatus
{
    /// <summary>
    /// 有效
    /// </summary>
    Enable = 0,
    /// <summary>
    /// 无效
    /// </summary>
    Disable = 1,
    // the name the Developer plug-in (014) uses for an API with no ApiService attribute
    WithoutParameters = Enable,
}

/// <summary>
/// Authorization check modes; CheckAll = 3 is the one that checks both app and API.
/// </summary>
public enum AuthorizationCheckType
{
    /// <summary>
    /// 不检查
    /// </summary>
    NotCheck = 0,
    /// <summary>
    /// 检查app授权
    /// </summary>
    CheckApp = 1,
    /// <summary>
    /// 检查Api的授权
    /// </summary>
    CheckApi = 2,
    /// <summary>
    /// 检查全部授权
    /// </summary>
    CheckAll = 3,
    // the name the Developer plug-in (014) uses
    NoDenied = NotCheck
}

/// <summary>
/// 非法检查类型
/// </summary>
public enum PermissionCheckType
{
    /// <summary>
    /// 不检查
    /// </summary>
    NotCheck = 0,
    /// <summary>
    /// 强制检查
    /// </summary>
    AlwaysCheck = 1,
    // the name the Developer plug-in (014) uses
    NoCheck = NotCheck
}

/// <summary>
/// 令牌检查类型
/// </summary>
public enum TokenCheckType
{
    /// <summary>
    /// 默认
    /// </summary>
    Default = 0,
    /// <summary>
    /// 不检查
    /// </summary>
    NotCheck = 1,
    /// <summary>
    /// 强制检查
    /// </summary>
    AlwaysCheck = 2,
    // the name the Developer plug-in (014) uses
    NoCheck = NotCheck
}

/// <summary>
/// Api使用类型
/// </summary>
public enum ApiUsingType
{
    /// <summary>
    /// 业务接口
    /// </summary>
    [Text("业务接口")]
    ForBiz = 0,
    /// <summary>
    /// 开发协助接口
    /// </summary>
    [Text("开发协助接口")]
    ForDev = 1,
    /// <summary>
    /// 测试接口
    /// </summary>
    [Text("测试接口")]
    ForTesting = 2,
    /// <summary>
    /// 定制API
    /// </summary>
    [Text("定制API")]
    ForCustomiztion = 3,
    /// <summary>
    /// 未限定 (a controller with no ControllerApiUsingType, as the Developer plug-in (014) records it)
    /// </summary>
    [Text("未限定")]
    Any = 4,
    // the name the Developer plug-in (014) uses for business web APIs
    WebApi = ForBiz,
    // the name the Admin plug-in (011) uses for the APIs of its PC console
    PC = ForBiz
}

/// <summary>
/// Api请求Http方法类型
/// </summary>
public enum HttpMethodType
{
    /// <summary>
    /// These numbers are stored values; renumbering them changes what saved data means.
    /// </summary>
    GET = 0,
    POST = 1,
    BATCH = 2,
    DELETE = 3,
    PUT = 4,
}

/// <summary>
/// 站点状态
/// </summary>
public enum WebApplicationStatus
{
    /// <summary>
    /// Suspended is 0, so a default or unset value reads as suspended.
    /// </summary>
    Suspended = 0,
    Running = 1
}
