/*
 * Buffers pending sends in process: Enqueue packs an application, a message entity and a send
 * channel into one item on a ConcurrentQueue, and Dequeue returns items in arrival order. The
 * class overrides LifeScope to return ServiceLifeScope.Sington and holds all state in that single
 * queue, so every caller working on the same instance sees the same pending items.
 */
using System.Collections.Concurrent;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息缓存队列
    /// </summary>
    internal class MessageCacheQueue : BaseService, IMessageCacheQueue
    {
        /// <summary>
        /// 必须是单例服务
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
        /// <summary>
        /// This is the only state in the class; ConcurrentQueue lets Enqueue and Dequeue run on
        /// different threads without extra locking.
        /// </summary>
        private ConcurrentQueue<MessageCacheQueueItem> _queue = new ConcurrentQueue<MessageCacheQueueItem>();
        /// <summary>
        /// 默认的构造方法
        /// </summary>
        public MessageCacheQueue()
            : base(false)
        {

        }

        /// <summary>
        /// 队列是否为空
        /// </summary>
        public bool IsEmpty => _queue.IsEmpty;

        /// <summary>
        /// 队列计数
        /// </summary>
        public int Count => _queue.Count;
        /// <summary>
        /// 清空缓存队列
        /// </summary>
        public void Clear()
        {
            // Pending items are dropped, not delivered.
            _queue.Clear();
        }

        /// <summary>
        /// 出队列
        /// </summary>
        /// <returns></returns>
        public IMessageCacheQueueItem Dequeue()
        {
            MessageCacheQueueItem item;
            // The TryDequeue result is ignored, so on an empty queue item stays null and Dequeue
            // returns null instead of throwing; callers must handle a null return.
            _queue.TryDequeue(out item);
            return item;
        }

        /// <summary>
        /// 入队列
        /// </summary>
        /// <param name="application"></param>
        /// <param name="messageEntity"></param>
        /// <param name="sendChannel"></param>
        public void Enqueue(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel)
        {
            // A new item is built on every call, so enqueueing the same entity twice gives two
            // separate items that are dequeued twice.
            _queue.Enqueue(new MessageCacheQueueItem()
            {
                Application = application,
                MessageEntity = messageEntity,
                SendMessageChannel = sendChannel,
            });
        }

        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }

    /// <summary>
    /// 消息队列子项
    /// </summary>
    internal class MessageCacheQueueItem : IMessageCacheQueueItem
    {
        public IMessageApplication Application { get; set; }

        public IMessageEntity MessageEntity { get; set; }

        public IMessageSendChannel SendMessageChannel { get; set; }
    }
}
