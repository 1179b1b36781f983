namespace Torlador.Melbetro.Message.Entities;

/// <summary>
/// 消息订阅者
/// </summary>
public interface ISubscriber
{
    /// <summary>
    /// 消息订阅者id
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 客户端ID
    /// </summary>
    public string HostKey { get; set; }

    /// <summary>
    /// 客户端全局唯一标识
    /// </summary>
    public string HostClientId { get; set; }

    /// <summary>
    /// 订阅的消息类型
    /// </summary>
    public string MessageTypeFullName { get; set; }

    /// <summary>
    /// 消息发送客户端类型: WebSocket/HTTP等
    /// </summary>
    public ChannelProtocolType ChannelType { get; set; }

    /// <summary>
    /// 订阅通道
    /// </summary>
    public string SubscribeChannel { get; set; }

    /// <summary>
    /// 是否已禁用
    /// </summary>
    public bool Disabled { get; set; }

    /// <summary>
    /// 消息订阅服务端
    /// </summary>
    public string ServerId { get; set; }
}
