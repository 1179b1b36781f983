namespace Torlador.Melbetro.Message.Entities;

/// <summary>
/// 消息发布者
/// </summary>
public interface IPublisher
{
    /// <summary>
    /// 消息发布者id,雪花
    /// </summary>
    public long Id { get; }

    /// <summary>
    /// 商户id,雪花
    /// </summary>
    public long MerchId { get; }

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
    /// 是否已禁用
    /// </summary>
    public bool Disabled { get; set; }
}
