namespace Torlador.Melbetro.Message.Entities;

using Torlador.Melbetro.Core;

/// <summary>
/// 消息存储队列
/// </summary>
public interface IMessageCacheQueue : IService
{
    /// <summary>
    /// Only a snapshot; with concurrent writers the queue may change right after the read.
    /// </summary>
    bool IsEmpty { get; }
    int Count { get; }

    /// <summary>
    /// Removes pending items without sending them.
    /// </summary>
    void Clear();

    /// <summary>
    /// 入队
    /// </summary>
    /// <param name="application"></param>
    /// <param name="entity"></param>
    /// <param name="channel"></param>
    void Enqueue(IMessageApplication application, IMessageEntity entity, IMessageSendChannel channel);

    /// <summary>
    /// 出队
    /// </summary>
    /// <returns></returns>
    IMessageCacheQueueItem Dequeue();
}
