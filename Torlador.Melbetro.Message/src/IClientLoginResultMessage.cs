namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端登录结果消息
/// 服务端发布给客户端的消息
/// </summary>
[MessageSchema("ClientLoginResultMessage", "客户端登录结果消息")]
public interface IClientLoginResultMessage : IMessage
{
    /// <summary>
    /// 心跳间隔
    /// </summary>
    public int HeartingInterval { get; set; }

    /// <summary>
    /// 客户端主机标识key
    /// </summary>
    public string ClientHostKey { get; set; }

    /// <summary>
    /// 是否登录成功
    /// </summary>
    public bool LoginSuccess { get; set; }

    /// <summary>
    /// 发布者数量
    /// </summary>
    public int PublishersCount { get; set; }

    /// <summary>
    /// 订阅者数量
    /// </summary>
    public int SubscribersCount { get; set; }
}
