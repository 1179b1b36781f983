namespace Torlador.Melbetro.Message.Entities;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 消息存储队列中的项
/// </summary>
internal class MessageCacheQueueItem : IMessageCacheQueueItem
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
