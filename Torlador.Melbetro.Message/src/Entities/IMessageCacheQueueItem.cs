namespace Torlador.Melbetro.Message.Entities;

/// <summary>
/// 消息存储队列中的项
/// </summary>
public interface IMessageCacheQueueItem
{
    /// <summary>
    /// 消息发布者应用程序信息
    /// </summary>
    public IMessageApplication Application { get; set; }

    /// <summary>
    /// 消息实体
    /// </summary>
    public IMessageEntity MessageEntity { get; set; }

    /// <summary>
    /// 消息通道
    /// </summary>
    public IMessageSendChannel SendMessageChannel { get; set; }
}
