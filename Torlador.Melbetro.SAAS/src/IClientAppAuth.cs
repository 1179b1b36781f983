using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS;

/// <summary>
/// 客户端应用授权模型
/// </summary>
public interface IClientAppAuth
{
    /// <summary>
    /// 应用私钥
    /// </summary>
    string Key { get; set; }

    /// <summary>
    /// 商户号
    /// </summary>
    long MerchId { get; set; }

    /// <summary>
    /// 授权账号
    /// </summary>
    string UnionAppId { get; set; }

    /// <summary>
    /// 授权类型
    /// </summary>
    string AuthorizationType { get; set; }

    /// <summary>
    /// 授权码
    /// </summary>
    string AuthorizationCode { get; set; }

    /// <summary>
    /// 授权级别
    /// </summary>
    ApiAccessLevel AccessLevel { get; set; }

    /// <summary>
    /// 授权地址
    /// </summary>
    string AuthAccessHost { get; }

    /// <summary>
    /// 每日授权开始时间
    /// </summary>
    int StartTime { get; set; }
    /// <summary>
    /// 每日授权结束时间
    /// </summary>
    int EndTime { get; set; }

    /// <summary>
    /// 是否进行IP校验
    /// </summary>
    bool CheckIp { get; set; }

    /// <summary>
    /// 允许的IP地址列表
    /// </summary>
    string IpList { get; set; }

    /// <summary>
    /// 是否进行控制器白名单校验
    /// </summary>
    bool CheckController { get; set; }

    /// <summary>
    /// 允许访问的控制器白名单
    /// </summary>
    string ApiAuthList { get; set; }

    /// <summary>
    /// 结果状态
    /// </summary>
    int ResultStatus { get; set; }

    /// <summary>
    /// 最后修改时间
    /// </summary>
    long LastUpdateTime { get; set; } 
}
