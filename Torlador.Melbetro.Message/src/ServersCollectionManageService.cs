/*
 * Keeps one host's registry of message servers, subscribers and publishers, and delivers published
 * messages to subscriber channels. AddServer fills a server table keyed by ServerId.
 * SubscribeMessage and PublisherRegister each add an entry to a flat dictionary, file it in two
 * memory caches (one grouped by message type, one by host key) and then report it to the
 * IMessageServerAdapterService from the services container. PublishMessage looks up subscribers by
 * the entity's ContentType in the message-type cache and resolves each one to a server and then to
 * a client channel. It then sends to those channels one at a time, logging every attempt through
 * the adapter. Subscriptions must therefore be registered, and their servers added, before a
 * publish can reach them.
 */
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message.Entities;
using Torlador.Melbetro.Provider;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息主机服务集合管理
    /// </summary>
    internal class ServersCollectionManageService : BaseService, IServersCollectionManageService
    {
        /// <summary>
        /// 服务生命周期范围
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            // One shared instance serves the whole process, so the dictionaries and caches below
            // hold state for every caller.
            get => ServiceLifeScope.Singleton;
        }
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public ServersCollectionManageService(string hostKey) : base(false)
        {
            HostKey = hostKey;
        }

        #region Properties
        /// <summary>
        /// 获取主机标识
        /// </summary>
        public string HostKey { get; private set; }

        /// <summary>
        /// Filled only by AddServer and keyed by ServerId; GetServer and PublishMessage read it.
        /// </summary>
        private ConcurrentDictionary<string, IMessageServerService> _messageServers = new ConcurrentDictionary<string, IMessageServerService>();
        /// <summary>
        /// Keyed by message type full name, an underscore and the channel name, for example
        /// "Order.Created_chA".
        /// </summary>
        private ConcurrentDictionary<string, Subscriber> _messageSubscribers = new ConcurrentDictionary<string, Subscriber>();
        /// <summary>
        /// Keyed by publisher host key, an underscore and the message schema key.
        /// </summary>
        private ConcurrentDictionary<string, Publisher> _messagePublishers = new ConcurrentDictionary<string, Publisher>();
        /// <summary>
        /// Each of these four caches files entries by a group key (message type or host key) with
        /// the channel name as the second key. Entries are put with DateTime.MaxValue, so they are
        /// not given a time-based expiry.
        /// </summary>
        private MemoryCacheProvider<CacheObject> _subscribersGroupByMessageType = new MemoryCacheProvider<CacheObject>(ExtendAbility.None);
        private MemoryCacheProvider<CacheObject> _subscribersGroupByHostKey = new MemoryCacheProvider<CacheObject>(ExtendAbility.None);
        private MemoryCacheProvider<CacheObject> _publishersGroupByMessageType = new MemoryCacheProvider<CacheObject>(ExtendAbility.None);
        private MemoryCacheProvider<CacheObject> _publishersGroupByHostKey = new MemoryCacheProvider<CacheObject>(ExtendAbility.None);
        #endregion


        /// <summary>
        /// 添加消息服务
        /// </summary>
        /// <param name="messageServer"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public void AddServer(IMessageServerService messageServer)
        {
            // ServerId is required because it is the dictionary key; messageServer itself must not
            // be null.
            if (string.IsNullOrEmpty(messageServer.ServerId))
            {
                throw new ArgumentNullException("ServerId");
            }
            // TryAdd keeps the first server registered under a ServerId, and a later server with
            // the same id is ignored without an error.
            _messageServers.TryAdd(messageServer.ServerId, messageServer);
        }

        /// <summary>
        /// 获取承载的全部的服务
        /// </summary>
        /// <returns></returns>
        public IMessageServerService[] GetAllServers()
        {
            // Returns a snapshot array, so servers added later do not appear in it.
            return _messageServers.Values.ToArray();
        }

        /// <summary>
        /// 获取指定的服务Id
        /// </summary>
        /// <param name="serverId"></param>
        /// <returns></returns>
        public IMessageServerService GetServer(string serverId)
        {
            // Returns null for an unknown id; GetSendChannel and PublishMessage check for that
            // null.
            return _messageServers.GetValueOrDefault(serverId);
        }

        /// <summary>
        /// 获取全部的订阅动作
        /// </summary>
        /// <returns></returns>
        public ISubscriber[] GetAllSubscribers()
        {
            return _messageSubscribers.Values.ToArray();
        }
        /// <summary>
        /// 按主机标识
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        public ISubscriber[] GetSubscribers(string hostKey)
        {
            // Reads the subscribers that SubscribeMessage filed under the channel's target host
            // key, not under the serverId argument.
            return _subscribersGroupByHostKey.GetList(hostKey).Select(p => p.GetData<Subscriber>()).ToArray();
        }
        /// <summary>
        /// 获取全部的发布者清单
        /// </summary>
        /// <returns></returns>
        public IPublisher[] GetAllPublishers()
        {
            return _messagePublishers.Values.ToArray();
        }
        /// <summary>
        /// 获取发布者
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        public IPublisher[] GetPublishers(string hostKey)
        {
            // Reads the publishers that PublisherRegister filed under the channel's target host
            // key.
            return _publishersGroupByHostKey.GetList(hostKey).Select(p => p.GetData<Publisher>()).ToArray();
        }

        /// <summary>
        /// 操作的消息对象模式注册
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="msgSchemaTypeName"></param>
        /// <param name="msgSchemaKey"></param>
        /// <param name="scope"></param>
        /// <param name="schema"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public string MessageTypeRegister(string hostKey, string msgSchemaTypeName, string msgSchemaKey, AuthorizationScope scope, string schema, string description)
        {
            // Registration is handed entirely to the adapter service resolved at call time;
            // nothing is stored here.
            return ServicesContainer.GetService<IMessageServerAdapterService>().MessageTypeRegister(null, hostKey, msgSchemaTypeName, msgSchemaKey, scope, schema, description);
        }

        /// <summary>
        /// 主机订阅消息行为
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageType"></param>
        /// <param name="handlerType"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        public ISubscriber SubscribeMessage(string serverId, string messageType, string handlerType, string desc, IMessageSendChannel channel)
        {
            // A subscription is identified by message type plus channel name. When one exists it
            // is returned as it is: serverId, handlerType and desc from this call are ignored and
            // the adapter is not called again.
            if (_subscribersGroupByMessageType.Contains(messageType, channel.ChannelName))
            {
                return _subscribersGroupByMessageType.Get(messageType, channel.ChannelName).GetData<Subscriber>();
            }
            Subscriber subscriber = new Subscriber()
            {
                HostKey = channel.ToApplication.HostKey,
                SubscribeChannel = channel.ChannelName,
                ChannelType = channel.ProtocolType,
                MessageTypeFullName = messageType,
                Disabled = false,
                ServerId = serverId,
            };
            // An entry already stored under the same key is kept.
            if (!_messageSubscribers.ContainsKey(subscriber.MessageTypeFullName + "_" + subscriber.SubscribeChannel))
            {
                _messageSubscribers.TryAdd(subscriber.MessageTypeFullName + "_" + subscriber.SubscribeChannel, subscriber);
            }
            // The same Subscriber object goes into both caches, so a change to it shows through
            // either grouping.
            _subscribersGroupByMessageType.PutData(subscriber.MessageTypeFullName, subscriber.SubscribeChannel, subscriber, DateTime.MaxValue, "");
            _subscribersGroupByHostKey.PutData(subscriber.HostKey, subscriber.SubscribeChannel, subscriber, DateTime.MaxValue, "");
            // The adapter is told only after the local tables are updated, and only for a new
            // subscription.
            ServicesContainer.GetService<IMessageServerAdapterService>().
                SubscriberRegister(null, channel.ToApplication.HostKey, handlerType, messageType, channel.ProtocolType, channel.ChannelName, desc);
            return subscriber;
        }

        /// <summary>
        /// 主机的发布者注册
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageType"></param>
        /// <param name="desc"></param>
        public IPublisher PublisherRegister(string serverId, string messageType, string desc, IMessageSendChannel channel)
        {
            // There is no early return here: each call builds a new Publisher. If the key already
            // exists, the dictionary keeps the earlier instance while the caches get this new one,
            // and this new one is returned.
            Publisher publisher = new Publisher()
            {
                HostKey = channel.ToApplication.HostKey,
                MessageSchemaKey = messageType
            };
            if (!_messagePublishers.ContainsKey(publisher.HostKey + "_" + publisher.MessageSchemaKey))
            {
                _messagePublishers.TryAdd(publisher.HostKey + "_" + publisher.MessageSchemaKey, publisher);
            }
            _publishersGroupByMessageType.PutData(messageType, channel.ChannelName, publisher, DateTime.MaxValue, "");
            _publishersGroupByHostKey.PutData(publisher.HostKey, channel.ChannelName, publisher, DateTime.MaxValue, "");
            // The adapter registration runs on every call, including repeated ones.
            ServicesContainer.GetService<IMessageServerAdapterService>().
                PublisherRegister(null, channel.ToApplication.HostKey, messageType, desc);
            return publisher;
        }

        /// <summary>
        /// 发布消息内容
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="publishPolicy"></param>
        /// <returns></returns>
        public async Task<SendMessageResult[]> PublishMessage(MessageEntity entity, MessagePublishPolicy publishPolicy)
        {
            System.Collections.Generic.List<SendMessageResult> rs_list = new System.Collections.Generic.List<SendMessageResult>();
            // A message without MessageId yields an empty result: nothing is sent and nothing is
            // logged.
            if (string.IsNullOrEmpty(entity.MessageId))
            {
                return rs_list.ToArray();
            }
            // Matching is by ContentType against the messageType given to SubscribeMessage; no
            // subscribers means an empty result and no log line.
            var subsList = _subscribersGroupByMessageType.GetList(entity.ContentType);
            if (subsList.Length == 0)
            {
                return rs_list.ToArray();
            }
            // Servers are resolved through whatever IServersCollectionManageService the container
            // returns, not through this instance directly.
            var serverCMS = ServicesContainer.GetService<IServersCollectionManageService>();
            var adapter = ServicesContainer.GetService<IMessageServerAdapterService>();
            var allSubChannels = new System.Collections.Generic.List<IMessageSendChannel>();
            int count = 0;
            // All channels are resolved before any send, so the count of unreachable subscribers
            // is known up front.
            foreach (var cacheObj in subsList)
            {
                var subscriber = cacheObj.GetData<Subscriber>();
                var messagerver = serverCMS.GetServer(subscriber.ServerId);
                if (messagerver == null)
                {
                    // A subscriber whose server is not registered is counted, logged and skipped.
                    count++;
                    LogError(ResultCodes.PublishMessageNotFoundChannel, subscriber.SubscribeChannel, entity.ContentType);
                    continue;
                }
                var client = messagerver.GetClientMessageChannel(subscriber.SubscribeChannel);
                if (client == null)
                {
                    // A subscriber whose server has no client channel of that name is counted,
                    // logged and skipped.
                    count++;
                    LogError(ResultCodes.PublishMessageNotFoundChannel, subscriber.SubscribeChannel, entity.ContentType);
                    continue;
                }
                else
                {
                    allSubChannels.Add(client);
                }
            }
            // Sends are awaited one after another, and each result is logged through the adapter
            // whether or not it succeeded.
            foreach (var subChannel in allSubChannels)
            {
                var rs = await subChannel.SendAsync(entity);
                rs_list.Add(rs);
                adapter.AddPublishLog(entity, subChannel.ToApplication.HostKey, rs.Success, rs.Message);
                // With the First policy the loop stops after the first send attempt, even when
                // that attempt failed.
                if (publishPolicy == MessagePublishPolicy.First)
                {
                    break;
                }
            }
            // For example, with three subscribers, one of which has an unregistered server, count
            // is 1 and two channels are collected. The log line reports 3 in total and 1 not
            // found. Under First, only one result is returned.
            LogInfo(ResultCodes.PublishMessage,
                publishPolicy.ToString(),
                (allSubChannels.Count + count).ToString(),
                count.ToString(),
                entity.MessageId,
                entity.ContentType,
                entity.FromIp);
            return rs_list.ToArray();
        }

        /// <summary>
        /// 提交消息发布计划
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="entity"></param>
        /// <param name="cron"></param>
        /// <returns></returns>
        public IMessageSchedule SubmitPublishMessageSchedule(string serverId, MessageEntity entity, MessagePublishPolicy publishPolicy, string cron, IMessageSendChannel channel)
        {
            // Without a MessageId no schedule is created and null is returned.
            if (string.IsNullOrEmpty(entity.MessageId))
            {
                return null;
            }
            // The schedule is filed under the channel's target host key.
            return ServicesContainer.GetService<IMessageServerAdapterService>().AddMessgeSchedule(null, channel.ToApplication.HostKey, entity, publishPolicy, cron);
        }

        /// <summary>
        /// 获取发布消息通道
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public IMessageSendChannel GetSendChannel(string serverId, string channelName)
        {
            var serverCMS = this.GetServer(serverId);
            if (serverCMS != null)
            {
                // Returns null when serverId is not a registered server.
                return serverCMS.GetClientMessageChannel(channelName);
            }
            return null;
        }
    }
}
