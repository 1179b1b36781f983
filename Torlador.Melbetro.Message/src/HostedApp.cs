/*
 * Runs the client side of the messaging system as one shared instance. The private constructor
 * registers the subscriber, publisher and send-channel hub services and the built-in handlers.
 * StartAsync then starts handler processing, marks the app as started and replays the cached
 * subscriber and publisher registrations. The WebSocket, HTTP API and pipe channels are each added
 * to the send-channel hub, and the stored channel configs supply the channel name for later calls.
 * When a server call reports failure, an optional host adapter takes it over.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Message.Handlers;
using Torlador.Melbetro.Message.HostedServices;
using Torlador.Melbetro.Message.Http;
using Torlador.Melbetro.Message.Pipelines;
using Torlador.Melbetro.Message.Services;
using Torlador.Melbetro.Message.WebSocket;
using Torlador.Melbetro.Provider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message;
using Exception = System.Exception;

/// <summary>
/// 应用程序端
/// </summary>
public class HostedApp
{
    /// <summary>
    /// 单例
    /// </summary>
    public static HostedApp Instance { get; private set; } = new HostedApp();

    /// <summary>
    /// Set only by the StartAsync overload that takes it. While it is null, failed server calls
    /// have no fallback, WriteLogAsync writes nothing and GetMessageKeyList returns an empty array.
    /// </summary>
    private IMessageHostAdapterService? _hostAdapterService = null;

    /// <summary>
    /// 是否启动
    /// </summary>
    public bool IsStarted { get; private set; } = false;

    /// <summary>
    /// 是否已登录
    /// </summary>
    public bool IsLogin { get; set; } = false;

    /// <summary>
    /// 协议类型
    /// </summary>
    public ChannelProtocolType ProtocolType { get; private set; } = ChannelProtocolType.Unknow;

    /// <summary>
    /// host key
    /// </summary>
    public string HostKey { get; private set; } = SysMonitor.GetHostKey();

    /// <summary>
    /// 发布者缓存
    /// </summary>
    private MemoryCacheProvider<CacheObject> publishersCache = new(Cache.ExtendAbility.None);

    /// <summary>
    /// 订阅者缓存
    /// </summary>
    private MemoryCacheProvider<CacheObject> subscribersCache = new(Cache.ExtendAbility.None);

    /// <summary>
    /// Each config is stored only by its Use...MessageChannel method, after the enabled check.
    /// CheckMessageHostAccessToken and CheckMessageChannel read only the HTTP config.
    /// </summary>
    private IMessageHttpClientConfig? _httpClientConfig = null;
    private IMessageWebSocketClientConfig? _websocketClientConfig = null;
    private IMessagePipeClientConfig? _pipeClientConfig = null;
    private IMessageCacheClientConfig? _cacheClientConfig = null;

    /// <summary>
    /// Holds the built-in handlers added in the constructor and every handler added by
    /// SubscribeAsync&lt;THandler&gt;. SubscribeAsync checks handler types against it, and incoming
    /// messages are queued or handled through it.
    /// </summary>
    private IMessageHandlersFactory _msgHandlerFactory = new MessageHandlersFactory();

    /// <summary>
    /// HostKey's initializer runs before this body, so the services and built-in handlers all
    /// receive the already computed host key. The constructor is private, so Instance is the only
    /// object created here.
    /// </summary>
    private HostedApp()
    {
        #region 注册通用服务

        ServicesContainer.AddServices(new ClientSubscriberService(HostKey));
        ServicesContainer.AddServices(new ClientPublisherService(HostKey));
        ServicesContainer.AddServices(new ClientMessageSendChannelHubService(HostKey));

        #endregion

        #region 添加内置消息处理服务
        //添加内置消息处理服务
        _msgHandlerFactory.AddInnerServices(
            new ClientConnectedMessageHandler(this.HostKey),
            new ClientLoginResultMessageHandler(this.HostKey),
            new MessageHandleResultFromServerMessageHandler(this.HostKey),
            new MessageReceiptedFromServerMessageHandler(this.HostKey)
            );
        #endregion
    }

    #region Start(启动)
    /// <summary>
    /// 启动
    /// </summary>
    /// <param name="hostAdapterService"></param>
    /// <param name="cancellation"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public async Task StartAsync(IMessageHostAdapterService hostAdapterService, CancellationToken cancellation)
    {
        if (hostAdapterService == null)
            throw new ArgumentNullException(nameof(hostAdapterService));

        this._hostAdapterService = hostAdapterService;

        // The parameterless StartAsync runs first. Cached subscribers and publishers are therefore
        // replayed before any adapter-supplied channel is added. The channels are then added in
        // this order: WebSocket, HTTP, pipe. Each is added only when its config is non-null and
        // enabled.
        await this.StartAsync(cancellation);

        var wsconfig = this._hostAdapterService.GetMessageWebSocketClientConfig();
        if (wsconfig != null && wsconfig.Enable)
        {
            await this.UseWebSocketClientMessageChannel(wsconfig, cancellation);
        }

        var httpconfig = this._hostAdapterService.GetMessageHttpClientConfig();
        if (httpconfig != null && httpconfig.Enable)
        {
            await this.UseHttpApiClientMessageChannel(httpconfig, cancellation);
        }
        var pipeconfig = this._hostAdapterService.GetMessagePipeClientConfig();
        if (pipeconfig != null && pipeconfig.Enable)
        {
            await this.UsePipeClientMessageChannel(pipeconfig, cancellation);
        }
    }

    /// <summary>
    /// 启动
    /// </summary>
    /// <param name="cancellation"></param>
    /// <returns></returns>
    public async Task StartAsync(CancellationToken cancellation)
    {
        // A new hosted service is created on every call. IsStarted turns true only after it has
        // started, and it must be true before the replays below, because both registration paths
        // return early while it is false.
        var msgHandleService = new MessageHandleHostedService(this._msgHandlerFactory);
        await msgHandleService.StartAsync(cancellation);
        IsStarted = true;
        // Subscribers are replayed before publishers. If a subscriber replay throws, the exception
        // leaves this method and the publisher replay does not run.
        await this.SubscribeAllSubscribers();
        await this.RegisterAllPublishers();
    }

    #endregion

    #region 客户端消息通道配置

    /// <summary>
    /// 使用Api协议消息通道
    /// </summary>
    /// <param name="httpConfig"></param>
    /// <param name="cancellation"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public async Task<HostedApp> UseHttpApiClientMessageChannel(IMessageHttpClientConfig httpConfig, CancellationToken cancellation)
    {
        // A null or disabled config returns the app unchanged, with no state touched. The same
        // guard opens each channel method.
        if (httpConfig == null || httpConfig.Enable == false)
            return this;

        _httpClientConfig = httpConfig;
        string? channelName = httpConfig.ChannelName;
        string? serverEndpointUrl = httpConfig.ServerEndpoint;
        string? authCode = httpConfig.AuthorizationCode;
        string? clientNotifyUrl = httpConfig.ClientNotifyUrl;
        string? accessToken = httpConfig.AccessToken;

        // All five settings must be non-empty. The first empty one throws ArgumentNullException
        // named after its local variable, such as channelName. _httpClientConfig has already been
        // stored when one of these checks throws.
        if (string.IsNullOrEmpty(channelName))
            throw new ArgumentNullException(nameof(channelName));
        if (string.IsNullOrEmpty(serverEndpointUrl))
            throw new ArgumentNullException(nameof(serverEndpointUrl));
        if (string.IsNullOrEmpty(authCode))
            throw new ArgumentNullException(nameof(authCode));
        if (string.IsNullOrEmpty(clientNotifyUrl))
            throw new ArgumentNullException(nameof(clientNotifyUrl));
        if (string.IsNullOrEmpty(accessToken))
            throw new ArgumentNullException(nameof(accessToken));

        // The protocol flag is OR-ed in, so enabling HTTP and then WebSocket leaves both the Api
        // and WebSocket bits set.
        this.ProtocolType |= ChannelProtocolType.Api;

        // The server socket sends X-Requested-With plus the authorization code as the
        // Authorization header. The client notify socket gets only X-Requested-With.
        var headers = new List<KeyValuePair<string, string>>();
        headers.Add(new KeyValuePair<string, string>("X-Requested-With", "XMLHttpRequest"));
        if (!string.IsNullOrEmpty(authCode))
        {
            headers.Add(new KeyValuePair<string, string>("Authorization", authCode));
        }

        //方向:双向
        HttpApiVirtualSocket serverSocket = new HttpApiVirtualSocket(serverEndpointUrl, accessToken, headers.ToArray());
        //方向:双向
        HttpApiVirtualSocket clientSocket = new HttpApiVirtualSocket(clientNotifyUrl, accessToken, new KeyValuePair<string, string>("X-Requested-With", "XMLHttpRequest"));

        //方向:双向
        var msgchannel = new HttpApiClientMessageChannel(this.HostKey, channelName, authCode, serverSocket, clientSocket);
        // The channel's opposite name is the access token, the same value
        // CheckMessageHostAccessToken compares against.
        msgchannel.OppositeName = accessToken;
        //消息通道添加到:消息发送通道集线器服务
        var msgSendChannelHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>()!;
        // The non-null result relies on the hub service registered in the constructor.
        msgSendChannelHub.AddChannel(msgchannel);

        // A new hosted service is started on each call, after the channel is already in the hub.
        var httpHostedService = new HttpClientHostedService();
        await httpHostedService.StartAsync(cancellation);
        return this;
    }


    /// <summary>
    /// 使用WebSocket协议消息通道
    /// </summary>
    /// <param name="wsConfig"></param>
    /// <param name="cancellation"></param>
    /// <returns></returns>
    public async Task<HostedApp> UseWebSocketClientMessageChannel(IMessageWebSocketClientConfig wsConfig, CancellationToken cancellation)
    {
        if (wsConfig == null || wsConfig.Enable == false)
            return this;

        // Unlike the HTTP path, no setting is checked for emptiness here. The values go straight
        // to the channel, and the authorization code becomes the Authorization header.
        _websocketClientConfig = wsConfig;
        string? channelName = wsConfig.ChannelName;
        string? serverEndpoint = wsConfig.ServerEndpoint;
        string? authCode = wsConfig.AuthorizationCode;

        // OR-ed into any protocol bits already set by other channels.
        this.ProtocolType |= ChannelProtocolType.WebSocket;

        //方向:双向
        WebSocketClientMessageChannel msgchannel = new(this.HostKey, channelName, authCode, serverEndpoint,
            new KeyValuePair<string, string>("Authorization", authCode!));
        //消息通道添加到:消息发送通道集线器服务
        var msgSendChannelHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>()!;
        msgSendChannelHub.AddChannel(msgchannel);

        var hostedService = new WebSocketClientHostedService();
        await hostedService.StartAsync(cancellation);
        return this;
    }


    /// <summary>
    /// 使用Pipe协议消息通道
    /// </summary>
    /// <param name="pipeConfig"></param>
    /// <param name="cancellation"></param>
    /// <returns></returns>
    public async Task<HostedApp> UsePipeClientMessageChannel(IMessagePipeClientConfig pipeConfig, CancellationToken cancellation)
    {
        if (pipeConfig == null || pipeConfig.Enable == false)
            return this;

        // The pipe channel is addressed by host address and port instead of a URL. As with
        // WebSocket, the settings are not checked for emptiness.
        _pipeClientConfig = pipeConfig;
        string? channelName = pipeConfig.ChannelName;
        string? serverEndpointAddress = pipeConfig.ServerEndpointAddress;
        int serverEndpointPort = pipeConfig.ServerEndpointPort;
        string? authCode = pipeConfig.AuthorizationCode;

        this.ProtocolType |= ChannelProtocolType.Pipe;

        //方向:双向
        PipeClientMessageChannel channel = new(this.HostKey, channelName, authCode, serverEndpointAddress, serverEndpointPort);
        //消息通道添加到:消息发送通道集线器服务
        var msgSendChannelHub = ServicesContainer.GetService<IClientMessageSendChannelHubService>()!;
        msgSendChannelHub.AddChannel(channel);

        var hostedService = new PipeClientHostedService();
        await hostedService.StartAsync(cancellation);
        return this;
    }

    /// <summary>
    /// 使用Cache协议消息通道
    /// </summary>
    /// <param name="cacheConfig"></param>
    /// <param name="cancellation"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public HostedApp UseCacheClientMessageChannel(IMessageCacheClientConfig cacheConfig, CancellationToken cancellation)
    {
        // Always throws before any state is set, so no cache config is stored by this method.
        throw new Exception("暂未实现Cache协议的客户端消息通道服务");
    }

    #endregion

    #region 注册发布者

    /// <summary>
    /// 声明发布者注册（客户端）
    /// 消息类型由TMessage类TargetMessageTypeAttribute特性指定。
    /// 消息类型需先注册（本方法内部自动进行消息类型注册），以便服务器处理（存储）。
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<string> PublisherRegisterAsync<TMessage>() where TMessage : IMessage
    {
        // This is the name from the first stored channel config, in GetChannelName's order. It is
        // null when no channel has been added.
        string channelName = this.GetChannelName();
        Type msgType = typeof(TMessage);
        // The schema comes from the MessageSchemaBound attribute on TMessage. Without that
        // attribute the call throws before anything is cached.
        var schema = MessageEntity.GetMessageSchemaBound(msgType);
        if (schema == null)
        {
            throw new Exception($"消息{msgType.FullName}，没有设置{nameof(MessageSchemaBoundAttribute)}特性");
        }

        // Type registration is tried only when the bound schema has a Schema value. Any exception
        // it raises is written to the console and does not stop the publisher registration below.
        if (schema.Schema != null)
        {
            try
            {
                //消息类型注册
                var execResult = await this.MessageTypeRegister(channelName, msgType);
                await this.WriteLogAsync(channelName, $"消息类型注册,消息类型：{schema.Schema},{execResult.Message}", execResult.Success);
                // MessageTypeRegister always returns a failed result, so whenever an adapter is
                // present the type registration is sent through the adapter.
                if (!execResult.Success && _hostAdapterService is not null)
                {
                    await _hostAdapterService.MessageTypeRegisterAsync(channelName, schema.Schema);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Torlador.Melbetro.Message.HostedApp call Subscribe method occured Exception:" + exp.ToString());
            }
        }

        // The registration is cached even before start, so RegisterAllPublishers can replay it
        // later. The caller receives the channel name that was used.
        await this.PublisherRegisterAsync(channelName, schema);

        return channelName;
    }

    /// <summary>
    /// 声明发布者注册
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="messageSchema"></param>
    private async Task PublisherRegisterAsync(string channelName, IMessageSchema messageSchema)
    {
        //存入缓存
        publishersCache.PutData(channelName, messageSchema.SchemaKey, messageSchema);

        //未启动则返回
        if (!this.IsStarted)
            return;

        // The description names the entry assembly. It goes to the server and, on failure, to the
        // adapter.
        string description = "来自：" + SysMonitor.GetEntryAssemblyName();

        //向服务器发送发布者注册消息
        IClientPublisherService registerService = ServicesContainer.GetService<IClientPublisherService>()!;
        //发送 发布者注册 消息
        var execResult = await registerService.PublisherRegister(channelName, messageSchema, description);
        await this.WriteLogAsync(channelName, $"发布者注册，消息类型：{messageSchema.SchemaKey},{execResult.Message}", execResult.Success);
        // A failed server registration is retried through the adapter when one is present.
        // Otherwise the failure is only logged.
        if (!execResult.Success && _hostAdapterService is not null)
        {
            await _hostAdapterService.PublisherRegisterAsync(channelName, messageSchema.SchemaKey, description);
        }


    }

    /// <summary>
    /// 注册所有发布者
    /// </summary>
    public async Task RegisterAllPublishers()
    {
        //遍历缓存，进行发布者注册
        var channelKeys = publishersCache.GetAllChannels();
        // Each replayed entry is put back into the cache under the same channel and schema key
        // before it is sent.
        foreach (var channel in channelKeys)
        {
            var caches = publishersCache.GetList(channel);
            foreach (var cache in caches)
            {
                // Each entry holds the IMessageSchema cached by PublisherRegisterAsync.
                var schema = cache.GetData<IMessageSchema>();
                await this.PublisherRegisterAsync(channel, schema);
            }
        }
    }
    #endregion

    #region 订阅者注册

    /// <summary>
    /// 订阅消息声明（客户端）
    /// 消息类型由MessageHandlereService类或TMessage类，TargetMessageTypeAttribute特性指定。
    /// 消息类型需先注册（本方法内部自动进行消息类型注册），以便服务器处理（存储）。
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="handlerType"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    private async Task SubscribeAsync(string channelName, Type handlerType)
    {
        #region 判断Handler有效性
        var typeBase = handlerType.BaseType;
        // The message type is taken from the first generic argument of the handler's direct base
        // type. For example, a handler deriving from BaseMessageHandlerService<OrderMessage>
        // yields OrderMessage.
        Type? msgType = typeBase?.GenericTypeArguments[0];
        if (msgType == null)
        {
            throw new Exception($"Message.{nameof(IMessageHandlerService)}服务未集成基类{nameof(BaseMessageHandlerService<>)}<T>");
        }
        #endregion

        //存入缓存
        subscribersCache.PutData(channelName, handlerType.FullName!, handlerType);

        //是否启动
        if (!this.IsStarted)
            return;

        IClientSubscriberService subscriberService = ServicesContainer.GetService<IClientSubscriberService>()!;
        //订阅消息（消息类型注册）
        var schema = MessageEntity.GetMessageSchemaBound(msgType);
        // The handler type is already cached at this point. Throwing here at start also ends the
        // SubscribeAllSubscribers loop.
        if (schema == null)
        {
            throw new Exception($"消息{msgType.FullName}，没有设置{nameof(MessageSchemaBoundAttribute)}特性");
        }

        if (schema.Schema != null)
        {
            try
            {
                //消息类型注册
                var execResult = await this.MessageTypeRegister(channelName, msgType);
                await this.WriteLogAsync(channelName, $"消息类型注册,消息类型：{schema.Schema},{execResult.Message}", execResult.Success);
                if (!execResult.Success && _hostAdapterService is not null)
                {
                    await _hostAdapterService.MessageTypeRegisterAsync(channelName, schema.Schema);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Torlador.Melbetro.Message.HostedApp call SubscribeAsync method occured Exception:" + exp.ToString());
            }
        }
        #region 订阅消息 

        //消息处理者与消息应用对象匹配性验证
        var handler = this._msgHandlerFactory.GetHandler(handlerType);
        // Two checks follow. The handler type must be registered in the factory, and the handler
        // the factory picks for msgType must be exactly that type. If another handler is chosen
        // for the same message type, the subscription throws.
        if (handler == null)
            throw new Exception($"无法订阅:本机没有注册{handlerType.FullName}。");
        handler = _msgHandlerFactory.GetHandlerByMessageType(msgType);
        if (handler == null || handler.GetType() != handlerType)
            throw new Exception($"无法订阅:本机注册消息处理类型与指定类型（{handlerType.FullName}）不一致。");

        //向服务器发送订阅者注册消息
        try
        {
            //订阅消息,消息类型集合由消息订阅者类型或消息订阅类型所包含的消息类型特性MessageTypeAttribute来确定
            var execResult = await subscriberService.SubscriberRegister(channelName, handlerType, msgType, "来自：" + SysMonitor.GetEntryAssemblyName());
            // Success or failure is logged first. On failure, the registration is retried through
            // the adapter when one is present. Exceptions from this block are only written to the
            // console.
            await this.WriteLogAsync(channelName, $"订阅消息类型：{msgType},{execResult.Message}", execResult.Success);
            if (!execResult.Success && _hostAdapterService is not null)
            {
                await _hostAdapterService.SubscriberRegisterAsync(channelName, handlerType);
            }

        }
        catch (Exception exp)
        {

            Console.WriteLine("Torlador.Melbetro.Message.HostedApp call Subscribe method occured Exception:" + exp.ToString());
        }
        #endregion
    }
    /// <summary>
    /// 订阅消息声明（服务端）
    /// </summary>
    /// <param name="handlerType"></param>
    private void SubscribeInner(Type handlerType)
    {
    }
    /// <summary>
    /// 订阅消息声明(不检查发布耗时统计）
    /// </summary>
    /// <typeparam name="THandler">消息处理程序</typeparam>
    /// <returns></returns>
    public async Task<string> SubscribeAsync<THandler>() where THandler : class, IMessageHandlerService, new()
    {
        var channelName = this.GetChannelName();

        // The handler is added to the factory in both branches, before the channel name is
        // checked.
        AddMessageHandler<THandler>();
        // With no stored channel config, GetChannelName returns null. The channel registration and
        // its caching are then skipped.
        if (string.IsNullOrEmpty(channelName))
        {
            SubscribeInner(typeof(THandler));
        }
        else
        {
            await SubscribeAsync(channelName, typeof(THandler));
        }
        // The returned name may be null when no channel exists.
        return channelName!;
    }

    /// <summary>
    /// 注册所有订阅者
    /// </summary>
    public async Task SubscribeAllSubscribers()
    {
        //遍历缓存，进行订阅者注册
        var channelKeys = subscribersCache.GetAllChannels();
        foreach (var channel in channelKeys)
        {
            var caches = subscribersCache.GetList(channel);
            foreach (var cache in caches)
            {
                // Each cached entry holds the handler Type stored by SubscribeAsync. An exception
                // from any entry leaves the loop and propagates up to StartAsync.
                var handlerType = cache.GetData<Type>();
                //进行订阅注册
                await this.SubscribeAsync(channel, handlerType);
            }
        }
    }


    #endregion

    #region 订阅者
    /// <summary>
    /// 取消消息订阅 
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    /// <param name="desc">订阅描述，比如订阅应用名称等</param>
    /// <returns></returns>
    public async Task<ActionExecuteResult> Unsubscribe<TMessage>(string desc)
        where TMessage : SubscribeMessage
    {
        // Unlike registration, unsubscribing is not cached. It throws when called before start.
        if (!IsStarted)
            throw new Exception("客户端未启动");

        var channelName = this.GetChannelName();

        IClientSubscriberService subscriberService = ServicesContainer.GetService<IClientSubscriberService>()!;
        //客户端订阅消息,消息类型集合由消息订阅者类型或消息订阅类型所包含的消息类型特性MessageTypeAttribute来确定
        var execResult = await subscriberService.Unsubscribe<TMessage>(channelName, desc);
        await this.WriteLogAsync(channelName, $"取消订阅,消息类型：{typeof(TMessage).FullName},{execResult.Message}", execResult.Success);
        if (!execResult.Success && _hostAdapterService is not null)
        {
            // On failure with an adapter present, the adapter's result replaces the server's.
            // Otherwise the server result is copied into a new ActionExecuteResult.
            return await _hostAdapterService.UnsubscribeAsync<TMessage>(channelName, desc);
        }
        return new ActionExecuteResult(execResult.Data!, execResult.Success, execResult.Message);
    }
    #endregion

    /// <summary>
    /// 获取消息key集合
    /// </summary>
    /// <returns></returns>
    public async Task<string[]> GetMessageKeyList()
    {
        if (!IsStarted)
            throw new Exception("客户端未启动");
        var channelName = this.GetChannelName();
        // Message keys come only from the adapter. With no adapter, an empty array is returned.
        if (_hostAdapterService is not null)
        {
            return await _hostAdapterService.GetMessageKeyListAsync(channelName);
        }
        return new string[0];
    }

    /// <summary>
    /// 获取所有消息处理程序服务信息
    /// </summary>
    /// <returns></returns>
    public object[] GetAllHandlersInfo()
    {
        return this._msgHandlerFactory.GetAllHandlersInfo();
    }

    #region 发布者

    /// <summary>
    /// 发布者通知（请求消息发布）
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="Exception"></exception>
    public async Task<ActionExecuteResult> SubmitPublishMessageRequest(IPublishMessage message)
    {
        if (message == null)
            throw new ArgumentNullException(nameof(message));
        var msgType = message.GetType();
        //获取消息类型对应的消息类型描述
        var msgSchemaBound = MessageEntity.GetMessageSchemaBound(msgType);
        if (msgSchemaBound == null)
        {
            throw new Exception($"类{msgType.FullName}必须包含TargetMessageTypeAttribute特性");
        }
        // The channel name comes from GetChannelName, the same source PublisherRegisterAsync used
        // as the cache channel when it stored this schema key.
        string channelName = this.GetChannelName();
        //本地发布者检查，防止被他人冒用
        if (!publishersCache.Contains(channelName, msgSchemaBound.SchemaKey))
        {
            // The publisher check runs before the started check. An unregistered type therefore
            // gets a failed result, not an exception, even before start.
            return new ActionExecuteResult(false, $"本机未注册为消息类型{msgSchemaBound.SchemaKey}的发布者");
        }

        if (!IsStarted)
            throw new Exception("客户端未启动");

        IClientPublisherService publisherService = ServicesContainer.GetService<IClientPublisherService>()!;
        // Compression stays off, so the server call gets false and the fallback formats the body
        // as BodyFormatType.Text.
        bool compress = false;
        var execResult = await publisherService.SubmitPublishMessageRequest(channelName, message.Key,
            msgSchemaBound, msgType.FullName!, message.MessageBody, compress,
            message.PublishPolicy, message.DefaultReceipt, message.CronExpression);
        await this.WriteLogAsync(channelName, $"提交消息发布请求,消息类型：{msgSchemaBound.SchemaKey},消息唯一标识:{message.Key},{execResult.Message}", execResult.Success);
        if (!execResult.Success && _hostAdapterService is not null)
        {
            var mformat = compress ? BodyFormatType.GzipText : BodyFormatType.Text;
            var mstr = MessageEntity.GetMessageBodyString(message.MessageBody, mformat);
            // The fallback also passes the message's own Description, which the server call above
            // does not receive.
            return await _hostAdapterService.PublishAsync(channelName, message.Key, msgSchemaBound.SchemaKey, mstr, mformat, message.PublishPolicy, message.DefaultReceipt, message.CronExpression, message.Description);
        }
        return new ActionExecuteResult(execResult.Data!, execResult.Success, execResult.Message);

    }

    /// <summary>
    /// 发布者通知（请求消息发布）
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="publishPolicy"></param>
    /// <param name="receipt"></param>
    /// <param name="cronExpression"></param>
    /// <param name="desc"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<ActionExecuteResult> SubmitPublishMessageRequest(IMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Pushlish, bool receipt = true, string cronExpression = "", string desc = "")
    {
        string channelName = this.GetChannelName();
        // The cache lookup uses the bound schema key when the type has the attribute. Otherwise it
        // falls back to the full type name, so a type without the attribute passes only if
        // something was cached under that name.
        string messageType = msg.GetType().FullName!;
        //本地发布者检查，防止被他人冒用 (publishers are cached under their schema key)
        if (!publishersCache.Contains(channelName, MessageEntity.GetMessageSchemaBound(msg.GetType())?.SchemaKey ?? messageType))
        {
            return new ActionExecuteResult(false, $"本机未注册为消息类型{messageType}的发布者");
        }
        if (!IsStarted)
            throw new Exception("客户端未启动");

        IClientPublisherService publisherService = ServicesContainer.GetService<IClientPublisherService>()!;
        var execResult = await publisherService.SubmitPublishMessageRequest(channelName, msg, publishPolicy, receipt, cronExpression);
        await this.WriteLogAsync(channelName, $"提交消息发布请求,消息类型：{messageType},消息唯一标识:{msg.Key},{execResult.Message}", execResult.Success);
        if (!execResult.Success && _hostAdapterService is not null)
        {
            var mformat = BodyFormatType.Text;
            // The fallback serializes the whole message object, not a separate body. It passes the
            // full type name where the other overload passes the schema key.
            var mstr = MessageEntity.GetMessageBodyString(msg, mformat);
            return await _hostAdapterService.PublishAsync(channelName, msg.Key, msg.GetType().FullName!, mstr, mformat, publishPolicy, receipt, cronExpression, desc);

        }
        return new ActionExecuteResult(execResult.Data!, execResult.Success, execResult.Message);
    }
    #endregion

    #region Helper

    /// <summary>
    /// MessageHost Api协议访问Token检查
    /// </summary>
    /// <param name="accessToken"></param>
    /// <returns></returns>
    public bool CheckMessageHostAccessToken(string accessToken)
    {
        if (string.IsNullOrEmpty(accessToken))
            return false;
        // The comparison ignores case by lowering both sides. The result is false when no HTTP
        // config is stored or the token is empty.
        return (_httpClientConfig is not null && _httpClientConfig.AccessToken.ToLower() == accessToken.ToLower());
    }

    /// <summary>
    /// 消息通道检查
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public bool CheckMessageChannel(string channel)
    {
        if (string.IsNullOrEmpty(channel))
            return false;
        // Compared case-insensitively against the HTTP config's channel name only. The result is
        // false when no HTTP config is stored.
        return (_httpClientConfig is not null && channel.ToLower() == _httpClientConfig.ChannelName.ToLower());
    }

    /// <summary>
    /// Checks the configs in the order cache, HTTP, WebSocket, pipe, and returns the first stored
    /// config's name. For example, with HTTP and pipe both stored, the HTTP name wins. With none
    /// stored it returns null.
    /// </summary>
    private string GetChannelName()
    {
        if (_cacheClientConfig is not null)
            return _cacheClientConfig.ChannelName;
        if (_httpClientConfig is not null)
            return _httpClientConfig.ChannelName;
        if (_websocketClientConfig is not null)
            return _websocketClientConfig.ChannelName;
        if (_pipeClientConfig is not null)
            return _pipeClientConfig.ChannelName;
        return null!;
    }


    /// <summary>
    /// Both entry points hand an incoming message to the handler factory. This one queues it, while
    /// HandleMessageAsync awaits the factory's handling result.
    /// </summary>
    internal void PutMessageToQueue(IMessageApplication application, IMessageEntity messsage, IMessageSendChannel sendChannel)
    {
        this._msgHandlerFactory.PutMessageToQueue(application, messsage, sendChannel);
    }

    internal async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, IMessageEntity messsage, IMessageSendChannel sendChannel)
    {
        //处理消息
        return await this._msgHandlerFactory.HandleMessageAsync(application, messsage, sendChannel);
    }


    #endregion


    private Task<SendMessageResult> MessageTypeRegister<TMessage>(string channelName, AuthorizationScope scope = AuthorizationScope.Public) where TMessage : SubscribeMessage
    {
        return Task.FromResult(new SendMessageResult(false, "暂未实现", null));
    }

    /// <summary>
    /// Both overloads return a completed, failed result with no data and send nothing. Callers that
    /// see the failure turn to the adapter.
    /// </summary>
    private Task<SendMessageResult> MessageTypeRegister(string channelName, Type messageType, AuthorizationScope scope = AuthorizationScope.Public)
    {
        return Task.FromResult(new SendMessageResult(false, "暂未实现", null));
    }


    private void AddMessageHandler<T>() where T : class, IMessageHandlerService, new()
    {
        // A new handler instance is created on every SubscribeAsync<THandler> call and added to
        // the factory alongside the built-in ones.
        AddMessageHandlers(new T());
    }

    private void AddMessageHandlers(params IMessageHandlerService[] handlerServices)
    {
        this._msgHandlerFactory.AddInnerServices(handlerServices);
    }

    internal async Task<SendMessageResult> SendMessageAsync<TMessage>(string channelName, TMessage message) where TMessage : IMessage
    {
        IClientPublisherService publisherService = ServicesContainer.GetService<IClientPublisherService>()!;
        // Sends the message on the given channel through the publisher service registered in the
        // constructor.
        return await publisherService.SendMessageAsync(channelName, message);
    }

    internal async Task<SendMessageResult> SendMessageAsync<TMessage>(TMessage message) where TMessage : IMessage
    {

        ServicesContainer.GetService<IServerPublishMessageService>();

        // The overload without a channel passes null as the channel name to the overload above.
        return await this.SendMessageAsync(null!, message);
    }


    private async Task WriteLogAsync(string channelName, string msg, bool success = true)
    {
        // Logs go only to the adapter. With no adapter they are dropped, while caught exceptions
        // elsewhere in the class go to the console.
        if (_hostAdapterService is not null)
            await _hostAdapterService.WriteLogAsync(channelName, msg, success);
    }

}
