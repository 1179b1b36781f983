using Torlador.Melbetro.Security;

namespace Torlador.Melbetro.WebApi.Action;

/// <summary>
/// API请求爱你加解密密钥
/// </summary>
public interface IApiRsaKeyPair : IRsaKeyPair
{
    /// <summary>
    /// 键名
    /// </summary>
    string Key { get; }
    /// <summary>
    /// 绑定域名
    /// </summary>
    string BindDomainName { get; }
    /// <summary>
    /// 到期时间
    /// </summary>
    long ExpireAt { get; }
    /// <summary>
    /// 客户端的公私钥
    /// </summary>
    string ForClientHostKey { get; }
    /// <summary>
    /// 是否作废
    /// </summary>
    int IsAbandoned { get; }
}
