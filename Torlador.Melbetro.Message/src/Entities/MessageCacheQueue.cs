namespace Torlador.Melbetro.Message.Entities;

using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using System.Collections.Concurrent;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 临时存储消息队列
/// </summary>
internal class MessageCacheQueue : BaseService, IMessageCacheQueue
{
    /// <summary>
    /// 生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

    /// <summary>
    /// 消息缓存队列
    /// </summary>
    private ConcurrentQueue<MessageCacheQueueItem> _queue = new ConcurrentQueue<MessageCacheQueueItem>();

    /// <summary>
    /// 构造
    /// </summary>
    public MessageCacheQueue() : base(false)
    {
    }

    /// <summary>
    /// 队列是否为空
    /// </summary>
    public bool IsEmpty => _queue.IsEmpty;

    /// <summary>
    /// 元素数量
    /// </summary>
    public int Count => _queue.Count;

    /// <summary>
    /// 入队
    /// </summary>
    /// <param name="application"></param>
    /// <param name="messageEntity"></param>
    /// <param name="sendChannel"></param>
    public void Enqueue(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel)
    {
        // Items leave in the order they were added; concurrent writers need no lock.
        _queue.Enqueue(new MessageCacheQueueItem
        {
            Application = application,
            MessageEntity = messageEntity,
            SendMessageChannel = sendChannel,
        });
    }

    /// <summary>
    /// 出队
    /// </summary>
    /// <returns></returns>
    public IMessageCacheQueueItem Dequeue()
    {
        // Returns null when the queue is empty instead of throwing, so callers must check for
        // null.
        _queue.TryDequeue(out var item);

        return item;
    }

    /// <summary>
    /// Drops every waiting item; they are not sent.
    /// </summary>
    public void Clear()
    {
        _queue.Clear();
    }
}
