using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.WebApi.Action;

/// <summary>
/// 接口RSA密钥使用类型
/// </summary>
public enum ApiRsaKeyUsageType
{
    /// <summary>
    /// 请求数据加密
    /// </summary>
    [Text("请求数据加密")]
    ForRequest = 0,
    /// <summary>
    /// 请求返回加密
    /// </summary>
    [Text("请求返回加密")]
    ForResponse = 1,
    // the names the Developer plug-in (014) uses: the server's key pair for encrypted requests, the browser's uploaded key for responses
    RequestEncrypt = ForRequest,
    SendDataWithoutOtp = ForRequest,
    ResponseEncrypt = ForResponse,
    PostFormData = ForResponse
}
