/*
 * Singleton entry point for the message server side. The constructor registers the
 * server-collection and subscriber-test services in ServicesContainer and loads the built-in
 * handlers into the handler factory. StartAsync then registers the publish service, stores the
 * adapter and starts three hosted services in turn before setting IsStarted. The Use*Server
 * methods each build a pipe, WebSocket or HTTP API server service, add it to the shared
 * IServersCollectionManageService, and then run the caller's configuration delegate. The internal
 * Handle* methods check the server id and forward to that same collection service. AddData,
 * GetData and RemoveData keep arbitrary values in a named container.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Message.Handlers;
using Torlador.Melbetro.Message.HostedServices;
using Torlador.Melbetro.Message.Http;
using Torlador.Melbetro.Message.Pipelines;
using Torlador.Melbetro.Message.Services;
using Torlador.Melbetro.Message.WebSocket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message
{
    using Exception = System.Exception;
    /// <summary>
    /// 消息服务端应用类
    /// </summary>
    public class ServerApp : IMessageServerApplication
    {
        /// <summary>
        /// Receives every id passed to a Use*Server method, in call order. Nothing here rejects a
        /// repeated id, and ServerIds returns a copy of this list.
        /// </summary>
        private List<string> _serverIds = new List<string>(0);
        /// <summary>
        /// Null until StartAsync sets it. Every server service constructed after that receives this
        /// adapter in its constructor.
        /// </summary>
        private IMessageServerAdapterService? _adapterService = null;
        /// <summary>
        /// Shared handler registry. The constructor, UseHttpApiServer and AddMessageHandler(s) add
        /// to it, StartAsync hands it to MessageHandleHostedService, and PutMessageToQueue and
        /// HandleMessageAsync delegate to it.
        /// </summary>
        private IMessageHandlersFactory _msgHandlerFactory = new MessageHandlersFactory();
        /// <summary>
        /// Backing store for AddData, GetData and RemoveData.
        /// </summary>
        private Container<object> _container = new Container<object>("MessageServerApplication", true);

        /// <summary>
        /// Private, so the only instance is the one created by the static Instance initializer.
        /// </summary>
        private ServerApp()
        {
            this.Name = SysMonitor.GetEntryAssemblyName();

            // HostKey is set by its property initializer, which runs before this constructor body,
            // so these services receive the real host key rather than null.
            ServicesContainer.AddServices(new ServersCollectionManageService(this.HostKey), new SubscriberChannelTestService(this.HostKey));

            // Eight handlers are always present: client connect, client receipt, handle result,
            // login, subscribe, publisher register, publish request and message type register. The
            // HTTP API connect handler is added only by UseHttpApiServer.
            _msgHandlerFactory.AddInnerServices(new ClientConnectedMessageHandler(this.HostKey),
                new MessageReceiptedFromClientMessageHandler(this.HostKey),
                new MessageHandleResultFromClientMessageHandler(this.HostKey),
                new ClientLoginMessageHandler(this.HostKey),
                new ClientSubscribeMessageMessageHandler(this.HostKey),
                new ClientPublisherRegisterMessageHandler(this.HostKey), new ClientPublishMessageRequestMessageHandler(this.HostKey),
                new ClientMessageTypeRegisterMessageHandler(this.HostKey));

        }

        /// <summary>
        /// 单例应用对象
        /// </summary>
        public static ServerApp Instance { get; private set; } = new ServerApp();

        /// <summary>
        /// 启动应用
        /// </summary>
        /// <param name="adapterService">新连接接收适配器</param>
        /// <param name="cancellation">取消令牌</param>
        public async Task StartAsync(IMessageServerAdapterService adapterService, CancellationToken cancellation)
        {
            // Registered only when the app starts, before the hosted services below are created
            // and started.
            ServicesContainer.AddServices(new ServerPublishMessageService());
            // Stored before any Use*Server call builds a server, since each server constructor is
            // passed this adapter.
            _adapterService = adapterService;
            var loop = new ServerPublishMessageHostedService();
            SubscriberTestedHostedService testedHostedService = new SubscriberTestedHostedService();
            MessageHandleHostedService handleHostedService = new MessageHandleHostedService(_msgHandlerFactory);
            // The three starts are awaited one after another: publish loop, subscriber test, then
            // message handling. If one throws, the later ones are not started and IsStarted stays
            // false.
            await loop.StartAsync(cancellation);
            await testedHostedService.StartAsync(cancellation);
            await handleHostedService.StartAsync(cancellation);
            // Set only after all three hosted services started; UseWebSocketsServer checks this
            // flag.
            this.IsStarted = true;
        }
        /// <summary>
        /// 继承接口<see cref="IMessageApplication.Type"/>
        /// </summary>
        public ApplicationType Type { get; } = ApplicationType.Server;

        /// <summary>
        /// 继承接口<see cref="IMessageApplication.Key"/>
        /// </summary>
        public string Key => this.HostKey;

        /// <summary>
        /// 应用是否已启动
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// 继承接口<see cref="IMessageServerApplication.HostKey"/>
        /// </summary>
        public string HostKey { get; private set; } = SysMonitor.GetHostKey();

        /// <summary>
        /// 继承接口<see cref="IMessageServerApplication.Name"/>
        /// </summary>
        public string Name { get; private set; } = string.Empty;

        /// <summary>
        /// <para>继承接口<see cref="IMessageServerApplication.ServerIds"/></para>
        /// </summary>
        public string[] ServerIds => _serverIds.ToArray();

        /// <summary>
        /// 获取服务实例
        /// </summary>
        /// <param name="serverId">服务标识</param>
        /// <returns></returns>
        public IMessageServerService GetServer(string serverId)
        {
            // A null or empty id throws before any lookup. What happens for an unknown id is
            // decided by the collection service.
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }
            return ServicesContainer.GetService<IServersCollectionManageService>()!.GetServer(serverId);
        }

        /// <summary>
        /// 获取指定协议类型的服务实例
        /// </summary>
        /// <param name="protocolType">协议类型</param>
        /// <returns></returns>
        public IMessageServerService[] GetServers(ChannelProtocolType protocolType) => ServicesContainer.GetService<IServersCollectionManageService>()!.GetAllServers().Where(p => p.ProtocolType == protocolType).ToArray();

        /// <summary>
        /// 配置管道服务
        /// </summary>
        /// <param name="serverId">服务唯一标识符</param>
        /// <param name="host">服务真实监听地址</param>
        /// <param name="port">监听端口，小于0时使用<see cref="SchedulerCenter.NetworkPortSettings"/></param>
        /// <param name="useQueue">消息处理是否使用队列</param>
        /// <param name="encrypt">报文是否需要加密</param>
        /// <param name="callback">服务实例配置委托</param>
        /// <returns></returns>
        public async Task<ServerApp> UsePipeServer(string serverId, string host, int port, bool useQueue, bool encrypt, Action<IMessageServerService>
            callback)
        {
            // A null or empty id throws before anything is recorded or created.
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }

            // The id is recorded before the server is built. If construction or startup throws,
            // the id remains in ServerIds without a registered server.
            _serverIds.Add(serverId);

            IServersCollectionManageService serversManage = ServicesContainer.GetService<IServersCollectionManageService>()!;

            PipeMessageServerService serverService = new PipeMessageServerService(serverId, this, _adapterService!, host, port, encrypt, useQueue);
            // The pipe server is started before it is added to the collection, so it only appears
            // there once its start succeeded. The WebSocket and HTTP API servers are added without
            // a start call in this class.
            await serverService.StartAsync();
            serversManage.AddServer(serverService);

            // The delegate runs on a thread-pool thread through Task.Run, and this method waits
            // for it. An exception from the callback surfaces from this await, after the server is
            // already registered.
            await Task.Run(() => callback.Invoke(serverService));

            return this;
        }

        /// <summary>
        /// 配置WebSocket服务
        /// </summary>
        /// <param name="serverId">服务唯一标识</param>
        /// <param name="useQueue">消息处理是否使用队列</param>
        /// <param name="encrypt">报文是否需要加密</param>
        /// <param name="callback">服务实例配置委托</param>
        /// <returns></returns>
        public async Task<ServerApp> UseWebSocketsServer(string serverId, bool useQueue, bool encrypt, Action<IMessageServerService>
            callback)
        {
            // The started check comes first, so a call made before StartAsync finishes throws
            // before the id is validated or recorded.
            if (!this.IsStarted)
                throw new Exception("Torlador.Melbetro.Message.ServerApp未启动");

            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }

            // Recorded before the server is created, so a failing constructor leaves the id in
            // ServerIds.
            _serverIds.Add(serverId);

            IServersCollectionManageService serversManage = ServicesContainer.GetService<IServersCollectionManageService>()!;

            WebSocketMessageServerService serverService = new WebSocketMessageServerService(serverId, this, _adapterService!, encrypt, useQueue);
            // Added to the collection right after construction; unlike UsePipeServer, no
            // StartAsync call is made on it here.
            serversManage.AddServer(serverService);

            await Task.Run(() => callback.Invoke(serverService));

            return this;
        }
        /// <summary>
        /// 配置Http API服务
        /// </summary>
        /// <param name="serverId">服务唯一标识，由任务轴服务器注册路由地址</param>
        /// <param name="useQueue">消息处理是否使用队列</param>
        /// <param name="encrypt">报文是否需要加密</param>
        /// <param name="callback">服务实例配置委托</param>
        /// <returns></returns>
        public async Task<ServerApp> UseHttpApiServer(string serverId, bool useQueue, bool encrypt, Action<IMessageServerService>
            callback)
        {
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }

            _serverIds.Add(serverId);

            IServersCollectionManageService serversManage = ServicesContainer.GetService<IServersCollectionManageService>()!;



            // Built with the adapter stored by StartAsync, like the other server kinds.
            HttpApiMessageServerService serverService = new HttpApiMessageServerService(serverId, this, _adapterService!,encrypt, useQueue);
            serversManage.AddServer(serverService);
            // A new HttpApiClientConnectMessageHnadler is added on each call of this method,
            // alongside the built-in handlers from the constructor.
            _msgHandlerFactory.AddInnerServices(new HttpApiClientConnectMessageHnadler(this.HostKey));
            await Task.Run(() => callback.Invoke(serverService));

            return this;
        }
        /// <summary>
        /// 添加消息处理器
        /// </summary>
        /// <typeparam name="T"></typeparam>
        internal void AddMessageHandler<T>() where T : class, IMessageHandlerService, new()
        {
            // The new() constraint lets the handler be built with its parameterless constructor,
            // so no host key is passed, unlike the built-in handlers.
            _msgHandlerFactory.AddInnerServices(new T());
        }

        /// <summary>
        /// 批量添加消息处理器
        /// </summary>
        internal void AddMessageHandlers(params IMessageHandlerService[] handlerServices)
        {
            // Takes the handlers exactly as given; the params array may also be empty.
            _msgHandlerFactory.AddInnerServices(handlerServices);
        }

        /// <summary>
        /// 添加消息到队列
        /// </summary>
        /// <param name="application"></param>
        /// <param name="messsage"></param>
        /// <param name="sendChannel"></param>
        internal void PutMessageToQueue(IMessageApplication application, IMessageEntity messsage, IMessageSendChannel sendChannel)
        {
            // Hands the message and the channel it arrived on to the handler factory's queue
            // instead of handling it inline.
            _msgHandlerFactory.PutMessageToQueue(application, messsage, sendChannel);
        }

        /// <summary>
        /// 消息处理器
        /// </summary>
        /// <param name="application"></param>
        /// <param name="messsage"></param>
        /// <param name="sendChannel"></param>
        /// <returns></returns>
        internal async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, IMessageEntity messsage, IMessageSendChannel sendChannel)
        {
            // Direct handling path: the handler factory picks and runs the handler and returns its
            // result.
            return await _msgHandlerFactory.HandleMessageAsync(application, messsage, sendChannel);
        }

        /// <summary>
        /// 服务端处理客户端消息类型注册
        /// </summary>
        /// <param name="schemaJson"></param>
        /// <typeparam name="TMessageSchema"></typeparam>
        internal void HandleMessageTypeRegister<TMessageSchema>(JsonObject schemaJson) where TMessageSchema :
           IMessage
        {
            // Schema metadata is read by reflection from the type argument, not from an instance.
            Type type = typeof(TMessageSchema);

            MessageSchemaAttribute? attr = type.GetCustomAttribute<MessageSchemaAttribute>();
            // A schema type without MessageSchemaAttribute is rejected with an exception, and
            // nothing is registered.
            if (attr == null)
            {
                throw new Exception("类型" + type.FullName + "未绑定MessageSchemaAttribute特性");
            }

            // Registers the message type under this app's host key, using the type's full name,
            // the attribute's SchemaKey and Description, scope Line, and the schema JSON as text.
            ServicesContainer.GetService<IServersCollectionManageService>()!.MessageTypeRegister(this.HostKey,
                type.FullName!, attr.SchemaKey, AuthorizationScope.Line, schemaJson.ToString(), attr.Description);
        }

        /// <summary>
        /// 消息订阅
        /// </summary>
        /// <param name="serverId">服务通道标识符</param>
        /// <param name="messageType">订阅消息类型名称</param>
        /// <param name="handlerType">消息处理类型名称</param>
        /// <param name="desc">描述</param>
        /// <param name="channel">消息通道对象</param>
        internal ISubscriber HandleSubscribeMessage(string serverId, string messageType, string handlerType, string desc,
           IMessageSendChannel channel)
        {
            // The id is validated here; the collection service then creates and returns the
            // subscriber.
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }
            return ServicesContainer.GetService<IServersCollectionManageService>()!.SubscribeMessage(serverId,
                messageType, handlerType, desc, channel);
        }

        /// <summary>
        /// 消息发布者注册
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageType"></param>
        /// <param name="desc"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal IPublisher? HandlePublisherRegister(string serverId, string messageType, string desc,
           IMessageSendChannel channel)
        {
            // The result is nullable, so the collection service may decline the registration and
            // return null.
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }
            return ServicesContainer.GetService<IServersCollectionManageService>()!.PublisherRegister(serverId,
                messageType, desc, channel);
        }
        /// <summary>
        /// 发布消息设定定时发布任务
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="entity"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="cron"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal IMessageSchedule?
           HandlePublishMessageSchedule(string serverId, MessageEntity entity, MessagePublishPolicy publishPolicy, string cron,
               IMessageSendChannel? channel)
        {
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }
            // An entity without a MessageId returns null and submits no schedule.
            if (string.IsNullOrEmpty(entity.MessageId))
                return null;

            // The cron expression and policy go to the collection service, which builds and
            // returns the schedule.
            return ServicesContainer.GetService<IServersCollectionManageService>()!.SubmitPublishMessageSchedule(serverId, entity,
               publishPolicy, cron, channel);
        }
        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="serverId">服务器标识</param>
        /// <param name="entity">消息实体</param>
        /// <param name="publishPolicy">发布策略</param>
        ///<param name="channel">消息通道</param>
        /// <param name="desc">说明</param>
        internal async Task<SendMessageResult[]?> HandlePublishMessage(string serverId, MessageEntity
            entity,
           MessagePublishPolicy publishPolicy, IMessageSendChannel? channel, string desc)
        {
            // The id is checked before publishing, so an empty id throws even though the publish
            // call itself targets the collection service.
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException(nameof(serverId));
            }
            // The send results, or null, come straight from the collection service's
            // PublishMessage.
            return await ServicesContainer.GetService<IServersCollectionManageService>()!.
               PublishMessage(entity, publishPolicy);
        }

        /// <summary>
        /// 继承实现<see cref="IMessageServerApplication.GetAllServers"/>
        /// </summary>
        /// <returns></returns>
        public IMessageServerService[] GetAllServers()
        {
            return ServicesContainer.GetService<IServersCollectionManageService>()!.GetAllServers();
        }

        /// <summary>
        /// 继承实现<see cref="IMessageServerApplication.GetAllMessageChannels"/>
        /// </summary>
        /// <returns></returns>
        public IMessageSendChannel[] GetAllMessageChannels()
        {
            // Fetched once, so the result reflects the servers registered at this moment.
            IMessageServerService[] servers = ServicesContainer.GetService<IServersCollectionManageService>()!.GetAllServers();
            var result = new List<IMessageSendChannel>();
            foreach (IMessageServerService item in servers)
            {
                // Channels are concatenated server by server in collection order. A channel listed
                // by two servers appears twice.
                result.AddRange(item.ClientMessageChannels);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 继承实现<see cref="IMessageServerApplication.GetAllSubscribers"/>
        /// </summary>
        /// <returns></returns>
        public ISubscriber[] GetAllSubscribers()
        {
            return
                ServicesContainer.GetService<IServersCollectionManageService>()!.GetAllSubscribers();
        }

        /// <summary>
        /// 继承实现<see cref="IMessageServerApplication.GetAllPublishers"/>
        /// </summary>
        /// <returns></returns>
        public IPublisher[] GetAllPublishers()
        {
            return
                ServicesContainer.GetService<IServersCollectionManageService>()!.GetAllPublishers();
        }

        /// <summary>
        /// 继承接口<see cref="IMessageServerApplication.GetSubscribers"/>
        /// </summary>
        /// <param name="hostKey">主机标识符</param>
        /// <returns></returns>
        public ISubscriber[] GetSubscribers(string? hostKey)
        {
            return
                ServicesContainer.GetService<IServersCollectionManageService>()!.GetSubscribers(hostKey);
        }

        /// <summary>
        /// 继承接口<see cref="IMessageServerApplication.GetPublishers"/>
        /// </summary>
        /// <param name="hostKey">主机标识符</param>
        /// <returns></returns>
        public IPublisher[] GetPublishers(string? hostKey)
        {
            return
                ServicesContainer.GetService<IServersCollectionManageService>()!.GetPublishers(hostKey);
        }

        /// <summary>
        /// Stores a value under a key, overwriting any existing one instead of throwing. For
        /// example, AddData("a", 1) followed by AddData("a", 2) leaves 2.
        /// </summary>
        public void AddData<T>(string key, T data)
        {
            if (_container.ContainsKey(key))
            {
                // An existing key is overwritten in place, so repeated calls keep only the last
                // value.
                _container[key] = data!;
            }
            else
            {
                _container.Add(key, data!);
            }
        }

        public T? GetData<T>(string key)
        {
            // The stored object is cast to T, so the caller must ask with the type it was stored
            // as; a different type fails the cast.
            return (T)_container.Get(key)!;
        }

        /// <summary>
        /// Removes the entry from the container; GetData cannot return it afterwards.
        /// </summary>
        public void RemoveData(string key) => _container.Remove(key);
    }
}
