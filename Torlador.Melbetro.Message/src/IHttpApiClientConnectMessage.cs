namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端向服务端提供一个API通道信息
/// </summary>
[MessageSchema("HttpApiClientConnectMessage", "向服务端提供一个API通道信息")]
public interface IHttpApiClientConnectMessage : IMessage
{
    /// <summary>
    /// 鉴权Token
    /// </summary>
    public string AccessToken { get; set; }

    /// <summary>
    /// 客户端授权码
    /// </summary>
    public string AuthorizationCode { get; set; }

    /// <summary>
    /// API通道名称
    /// </summary>
    public string ChannelNameInClient { get; set; }

    /// <summary>
    /// 客户端(对方）名称
    /// </summary>
    public string ClientName { get; set; }

    /// <summary>
    /// 从服务端向客户端发送消息时使用的接收地址
    /// </summary>
    public string NotifyUrl { get; set; }
}
