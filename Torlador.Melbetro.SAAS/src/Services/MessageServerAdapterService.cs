using System.Collections.Concurrent;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Entities;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 消息服务端适配服务: the host's side of the message server (017 ServerApp). It logs the clients in (MessageClientLoginService),
    /// keeps in memory the publishers, subscribers and publish schedules they register, and feeds the keys of
    /// the scheduled messages to the publish job (PublishMessageJobWorker).
    /// </summary>
    public class MessageServerAdapterService : MessageClientLoginService, IMessageServerAdapterService, IPublishMessageJobFeedingService
    {
        private readonly ConcurrentDictionary<string, Publisher> _publishers = new ConcurrentDictionary<string, Publisher>();
        private readonly ConcurrentDictionary<string, Subscriber> _subscribers = new ConcurrentDictionary<string, Subscriber>();
        private readonly ConcurrentDictionary<string, MessageSchedule> _schedules = new ConcurrentDictionary<string, MessageSchedule>();

        #region 消息类型、发布者、订阅者

        public string MessageTypeRegister(IOwner owner, string hostKey, string msgTypeName, string msgTypeGuiId, AuthorizationScope scope, string schema, string description)
        {
            return msgTypeGuiId;
        }

        public IPublisher PublisherRegister(IOwner owner, string hostKey, string messageType, string description)
        {
            return _publishers.GetOrAdd(hostKey + "_" + messageType, _ => new Publisher { HostKey = hostKey, MessageSchemaKey = messageType });
        }

        public ISubscriber SubscriberRegister(IOwner owner, string hostKey, string handlerType, string messageType, ChannelProtocolType channelType, string channelName, string description)
        {
            return _subscribers.GetOrAdd(messageType + "_" + channelName, key => new Subscriber
            {
                Key = key,
                HostKey = hostKey,
                MessageTypeFullName = messageType,
                ChannelType = channelType,
                SubscribeChannel = channelName
            });
        }

        public ISubscriber[] GetSubscribers(IOwner owner, string contentType) => _subscribers.Values.Where(p => p.MessageTypeFullName == contentType).ToArray();

        public ISubscriber[] GetAllSubscribers(IOwner owner) => _subscribers.Values.ToArray();

        public void SetSubscriberDisabled(IOwner owner, ISubscriber subscriber)
        {
            if (_subscribers.TryGetValue(subscriber.Key, out Subscriber item))
                item.Disabled = true;
        }

        #endregion

        #region 消息发布计划

        public IMessageSchedule AddMessgeSchedule(IOwner owner, string hostKey, MessageEntity entity, MessagePublishPolicy publishPolicy, string cron)
        {
            return _schedules[entity.MessageId] = new MessageSchedule
            {
                HostKey = hostKey,
                MerchId = entity.MerchId,
                Authorization = entity.Authorization,
                MessageKey = entity.MessageId,
                MessageTypeFullName = entity.ContentType,
                BodyFormat = entity.BodyFormat,
                MessageData = entity.Body,
                Receipt = entity.Receipt,
                FromIp = entity.FromIp,
                PublishPolicy = publishPolicy,
                CronExpression = cron ?? ""
            };
        }

        public IMessageSchedule GetMessageSchedule(IOwner owner, string messageKey) => _schedules.GetValueOrDefault(messageKey);

        /// <summary>
        /// The keys of the messages that have a publish plan; those without one were published when they came.
        /// </summary>
        public Task<string[]> GetMessageKeyListAsync()
        {
            return Task.FromResult(_schedules.Values.Where(p => p.CronExpression != "").Select(p => p.MessageKey).ToArray());
        }

        #endregion

        #region 消息日志

        public Task ReceivedMessageAsync(IOwner owner, MessageEntity entity, ChannelProtocolType protocolType, IMessageClientApplication clientApplication)
        {
            this.LogDebug(ResultCode.Debug_Value_Watch, "ReceivedMessage(" + protocolType + ")", entity.ContentType + ":" + entity.MessageId);
            return Task.CompletedTask;
        }

        public Task LogSetReceiptedSendAsync(IOwner owner, IMessageEntity entity)
        {
            this.LogDebug(ResultCode.Debug_Value_Watch, "ReceiptedSend", entity.ContentType + ":" + entity.MessageId);
            return Task.CompletedTask;
        }

        public Task LogMessageToQueueAsync(IOwner owner, IMessageEntity entity)
        {
            this.LogDebug(ResultCode.Debug_Value_Watch, "MessageToQueue", entity.ContentType + ":" + entity.MessageId);
            return Task.CompletedTask;
        }

        public Task LogHandledResultAsync(IOwner owner, IMessageEntity entity, IMessageHandleResult result)
        {
            this.LogDebug(ResultCode.Debug_Value_Watch, "HandledResult", entity.ContentType + ":" + entity.MessageId + " " + result?.Success + " " + result?.Message);
            return Task.CompletedTask;
        }

        public void AddPublishLog(IMessageEntity entity, string hostKey, bool success, string msg)
        {
            this.LogDebug(ResultCode.Debug_Value_Watch, "Publish to " + hostKey, entity.ContentType + ":" + entity.MessageId + " " + success + " " + msg);
        }

        #endregion

        /// <summary>
        /// The authorization code a client logs in with, decoded by the program's authorization code service (none: null).
        /// </summary>
        public JsonObject DecryptAuthorizationCode(string code)
        {
            return ServicesContainer.GetService<IAuthorizationCodeService>(null)?.Decrypt(code);
        }
    }
}
