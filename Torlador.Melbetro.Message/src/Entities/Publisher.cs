namespace Torlador.Melbetro.Message.Entities;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 消息发布者
/// </summary>
public class Publisher : IPublisher
{
    /// <summary>
    /// 消息发布者id,雪花
    /// </summary>
    public long Id { get; private set; }

    /// <summary>
    /// 商户id,雪花
    /// </summary>
    public long MerchId { get; private set; }

    /// <summary>
    /// 客户端全局唯一标识
    /// </summary>
    public string HostClientId { get; set; }

    /// <summary>
    /// 客户端ID
    /// </summary>
    public string HostKey { get; set; }

    /// <summary>
    /// 消息范式标识
    /// </summary>
    public string MessageSchemaKey { get; set; }

    /// <summary>
    /// 消息类型（<see cref="IPublisher"/>的名称，即消息范式标识）
    /// </summary>
    public string MessageTypeFullName { get => MessageSchemaKey; set => MessageSchemaKey = value; }

    /// <summary>
    /// 是否已禁用
    /// </summary>
    public bool Disabled { get; set; }
}
