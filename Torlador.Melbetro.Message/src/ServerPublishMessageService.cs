/*
 * Holds scheduled publish items in a queue and publishes them in order when
 * PublishAllFromQueueAsync drains it. PutMessageKeyToQueue enqueues an item and, when no drain is
 * running, cancels the current CancellationTokenSource so any wait bound to its token ends.
 * GetSleepCanncelToken hands out that token, and when asked to reset it replaces a cancelled
 * source with a new one. During a drain, _is_working is true; each item becomes a MessageEntity
 * published through IServersCollectionManageService.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message.Services;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 推送定时服务服务
    /// </summary>
    class ServerPublishMessageService : BaseService, IServerPublishMessageService
    {
        /// <summary>
        /// First in, first out. An item enqueued during a drain is picked up by the same loop,
        /// because TryDequeue runs until the queue is empty.
        /// </summary>
        private ConcurrentQueue<IMessageSchedule> _queue = new ConcurrentQueue<IMessageSchedule>();
        /// <summary>
        /// True only while PublishAllFromQueueAsync is draining. PutMessageKeyToQueue skips the
        /// wake-up then, since the running loop keeps dequeuing until the queue is empty.
        /// </summary>
        private bool _is_working = false;


        /// <summary>
        /// 继承重写<see cref="IService.LifeScope"/>
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        public ServerPublishMessageService() : base(false) { }

        /// <summary>
        /// A source stays cancelled once cancelled. Until GetSleepCanncelToken(true) replaces it,
        /// every token handed out is already cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationToken = new CancellationTokenSource();

        /// <summary>
        /// <para>继承<see cref="IServerPublishMessageService.GetSleepCanncelToken(bool)"/></para>
        /// </summary>
        /// <param name="reset"></param>
        /// <returns></returns>
        public CancellationToken GetSleepCanncelToken(bool reset)
        {
            // Example: after PutMessageKeyToQueue cancelled the source, reset=true yields a fresh
            // uncancelled token. reset=false, or an uncancelled source, returns the current token
            // unchanged.
            if (_cancellationToken.IsCancellationRequested && reset)
            {
                _cancellationToken = new CancellationTokenSource();
            }
            return _cancellationToken.Token;
        }

        /// <summary>
        /// 继承接口<see cref="IServerPublishMessageService.IsEmpty"/>
        /// </summary>
        public bool IsEmpty => _queue.IsEmpty;

        /// <summary>
        /// 继承接口<see cref="IServerPublishMessageService.PutMessageKeyToQueue(IMessageSchedule)"/>
        /// </summary>
        /// <param name="MessageSchedule"></param>
        public void PutMessageKeyToQueue(IMessageSchedule MessageSchedule)
        {
            // The item is enqueued before the wake-up, so the woken side finds it in the queue.
            _queue.Enqueue(MessageSchedule);
            //发布槽被动唤醒
            if (!_is_working)
            {
                if (_cancellationToken != null)
                {
                    if (!_cancellationToken.IsCancellationRequested)
                    {
                        // Cancel signals every token obtained from this source, ending any wait
                        // bound to them.
                        _cancellationToken.Cancel();
                    }
                }
            }
        }

        /// <summary>
        /// 继承接口<see cref="IServerPublishMessageService.PublishAllFromQueueAsync"/>
        /// </summary>
        public async Task PublishAllFromQueueAsync()
        {
            // Returns at once when nothing is queued, without touching _is_working.
            if (this.IsEmpty)
            {
                return;
            }
            IMessageSchedule MessageSchedule = null!;
            // Set before the first dequeue so that items enqueued during the drain do not trigger
            // another wake-up.
            _is_working = true;
            try
            {
                IServersCollectionManageService serversManager = base.GetService<IServersCollectionManageService>()!;
                while (_queue.TryDequeue(out MessageSchedule!))
                {


                    // Each queued item becomes a new entity marked WebControlCreate, carrying the
                    // schedule's authorization, merchant id, source IP, receipt flag and body.
                    MessageEntity entity = new MessageEntity(MessageFromHostType.WebControlCreate);
                    entity.Authorization = MessageSchedule.Authorization;
                    entity.MerchId = MessageSchedule.MerchId;
                    entity.FromIp = MessageSchedule.FromIp;
                    entity.Receipt = MessageSchedule.Receipt;
                    entity.SetBodyString(MessageSchedule.MessageKey, MessageSchedule.MessageTypeFullName,
                        MessageSchedule.MessageData, MessageSchedule.BodyFormat);
                    // If a publish throws, the loop stops, the remaining items stay queued and
                    // _is_working is reset to false.
                    await serversManager.PublishMessage(entity, MessageSchedule.PublishPolicy);
                }
            }
            finally
            {
                // If it stayed true, PutMessageKeyToQueue would never cancel the token again.
                _is_working = false;
            }
        }


        /// <summary>
        /// 继承实现<see cref="IService.GetMonitorInfo"/>
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
