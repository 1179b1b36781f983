/*
 * Declares the contracts of a messaging layer in which client and server applications exchange
 * IMessageEntity envelopes over named channels. A server service takes a transport socket, exposes
 * it as an IMessageSendChannel keyed by channel name, and receives entities through
 * OnReceivedAsync. The handlers factory passes each entity to the IMessageHandlerService for its
 * message type, either at once or after PutMessageToQueue. On the host side,
 * IMessageHostAdapterService registers message types, publishers and subscribers and publishes
 * with a policy and optional cron text. IMessageServerAdapterService gives the server its login
 * checks, subscriber and schedule lookups and logging.
 */
using System.Threading;
namespace Torlador.Melbetro.Message;

/// <summary>
/// Client is 0 and Server is 1, so a default-initialised field reads as Client.
/// </summary>
public enum ApplicationType
{
    Client,
    Server
}
/// <summary>
/// Private is 0, the default of an uninitialised field; Line has the value of Public (1), so the
/// two compare equal and cannot be told apart once stored.
/// </summary>
public enum AuthorizationScope
{
    Private, Public,
    // the Message server (017 ServerApp) registers its own types line-wide, that is for all
    Line = Public
}
/// <summary>
/// Values are Object 0, Json 1 and JsonCompress 2, and each alias takes the value of the member it
/// names, e.g. GzipText == Mpk == JsonCompress == 2; a switch can list only one name per value,
/// since C# rejects two case labels with the same constant.
/// </summary>
public enum BodyFormatType
{
    Object, Json, JsonCompress,
    // the Account plug-in (010) asks for the compact (MessagePack) body: the compact form here
    Mpk = JsonCompress,
    // the names the Message part (017) uses: Text is the plain (base64 JSON) body, GzipText the compressed one
    JSON = Json, Text = Json, GzipText = JsonCompress
}
/// <summary>
/// The real members are single bits (1, 2, 4, 8), so Http | WebSocket is 5 and can be tested with
/// &amp;; without a [Flags] attribute, ToString on such a combination prints the number. None and
/// Unknow are 0, the default value.
/// </summary>
public enum ChannelProtocolType
{
    None = 0,
    Http = 1, PipeLine = 2, WebSocket = 4, Cache = 8,
    // the names the Message part (017) uses
    HttpApi = Http, Api = Http, Pipe = PipeLine, Pipeline = PipeLine, Unknow = None
}
/// <summary>
/// SendAndReceive is 3, that is Send (1) | Receive (2), so (role &amp; ChannelRoleType.Send) != 0
/// holds for Send, SendAndReceive and all their aliases. No member is 0, so a default-initialised
/// field holds an unnamed value. Where several names share a value, Enum.ToString may return any of
/// them, so compare values rather than names.
/// </summary>
public enum ChannelRoleType
{
    Send = 1, Receive = 2, SendAndReceive = 3,
    // the names the Message part (017) uses: a server's channel to a client (subscriber) only sends
    Any = SendAndReceive, Both = SendAndReceive, TwoWay = SendAndReceive, Subscriber = Send, Server = Send
}
/// <summary>
/// Client (1) and Server (2) have the same numbers as in MessageFromHostType; a HostType set to
/// AuthorizeCenter equals HostType.Server, and JobHost equals Client.
/// </summary>
public enum HostType
{
    None, Client, Server,
    // the Account plug-in (010): the authorisation center serves the clients' login messages
    AuthorizeCenter = Server,
    // the Job part (015): the job host takes the job server's action messages, as a client
    JobHost = Client
}
/// <summary>
/// Being an IMessage, it is a type that IMessageEntity.GetBody&lt;T&gt; can return;
/// IMessageServerService.CheckClientApplication takes it, and so does RegisterClientApplication
/// together with the sender's IP.
/// </summary>
public interface IClientLoginMessage : IMessage
{
    string ClientProgram { get; set; }
    string AuthorizationCode { get; set; }
    string ChannelNameInClient { get; set; }
    string Text { get; set; }
}
/// <summary>
/// A client-side channel is both sender and receiver; it adds a heartbeat interval and
/// OnReceivedAsync, which takes a received entity.
/// </summary>
public interface IClientMessageChannel : IMessageSendChannel, IMessageChannel, IMessageReceiveChannel
{
    int HeartingInterval { get; set; }
    System.Threading.Tasks.Task OnReceivedAsync(IMessageEntity _msg);
}

/// <summary>
/// Registry of a client's send channels, found by name or by ChannelProtocolType;
/// GetClientChannels&lt;T&gt; returns the matches typed as T.
/// </summary>
public interface IClientMessageSendChannelHubService : Core.IService
{
    void AddChannel(IMessageSendChannel sendChannel);
    IMessageSendChannel GetChannel(string channelName);
    T GetChannel<T>(string channelName) where T : IMessageSendChannel;
    T[] GetClientChannels<T>(ChannelProtocolType protocolType) where T : IMessageChannel;
    IMessageChannel[] GetAllClientChannels();
}
/// <summary>
/// The overload here takes an HttpApiVirtualSocket and the client application and returns a send
/// channel. The inherited AddClientMessageChannel(IMessageSendChannel) returns nothing.
/// IPipeServerService and IWebSocketServerService declare the same overload for a Socket and a
/// WebSocket.
/// </summary>
public interface IHttpApiServerService : IMessageServerService, Core.IService
{
    IMessageSendChannel AddClientMessageChannel(string channelName, HttpApiVirtualSocket socket, IMessageClientApplication toApp, bool encrypt = false);
}

public interface IMessage
{
    #region properties
    string Key { get; }
    bool DefaultReceipt { get; }
    string HostKey { get; }
    #endregion

    #region methods
    string GetText();
    #endregion
}
/// <summary>
/// AddData, GetData and RemoveData form a per-application store keyed by string.
/// </summary>
public interface IMessageApplication
{
    #region properties
    string Key { get; }
    string Name { get; }
    string HostKey { get; }
    ApplicationType Type { get; }
    #endregion

    #region methods
    void AddData<T>(string key, T data);
    T GetData<T>(string key);
    void RemoveData(string key);
    #endregion
}
/// <summary>
/// Has no access modifier, so it is internal to the assembly. Enqueue takes the same three values
/// that IMessageCacheQueueItem holds and that IMessageHandlersFactory.PutMessageToQueue takes.
/// </summary>
interface IMessageCacheQueue : Core.IService
{
    bool IsEmpty { get; }
    int Count { get; }
    void Enqueue(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel);
    IMessageCacheQueueItem Dequeue();
    void Clear();
}
public interface IMessageCacheQueueItem
{
    IMessageApplication Application { get; set; }
    IMessageEntity MessageEntity { get; set; }
    IMessageSendChannel SendMessageChannel { get; set; }
}

public interface IMessageChannel
{
    string ChannelName { get; }
    string OppositeName { get; set; }
    ChannelRoleType RoleType { get; }
    ChannelProtocolType ProtocolType { get; }
}
public interface IMessageChannelSocket
{
    ChannelProtocolType ProtocolType { get; }
    object Socket { get; }
}
/// <summary>
/// Connect is synchronous and reports through onOpen; StartReceiveMessage, Disconnect and
/// SendMessage return tasks.
/// </summary>
public interface IMessageClient
{
    string ClientApplicationId { get; }
    void Connect(Action<string> onOpen);
    Task StartReceiveMessage(Action<IMessageEntity> onMessage);
    Task Disconnect(Action<string> onClosed);
    Task<SendMessageResult> SendMessage(IMessageEntity message);
}
/// <summary>
/// Server-side record of a client application with its merchant, authorization code, login state,
/// times held as long numbers, and source IP; IMessageServerService.RegisterClientApplication
/// returns one.
/// </summary>
public interface IMessageClientApplication : IMessageApplication
{
    long MerchId { get; set; }
    string AuthorizationCode { get; set; }
    bool IsLoggedIn { get; set; }
    long LastLoggedinTime { get; set; }
    long ExpireAt { get; set; }
    string FromIp { get; set; }
}
/// <summary>
/// Common settings of the WebSocket, HTTP and pipe client configs that IMessageHostAdapterService
/// returns.
/// </summary>
public interface IMessageClientConfig
{
    #region properties

    string ChannelName { get; }
    bool Enable { get; }
    string AuthorizationCode { get; }

    #endregion
}
/// <summary>
/// The server adapter inherits these login calls; each takes the Core.IOwner the client host
/// belongs to.
/// </summary>
public interface IMessageClientLoginService : Core.IService
{
    bool CheckClientHost(Core.IOwner owner, string hostKey, string authorizationCode, string description);
    IMessageClientApplication RegisterClientHost(Core.IOwner owner, string hostKey, string authorizationCode, int interval, string hostProgram, string fromIp);
    void UpdateClientHostStatus(Core.IOwner owner, string clientId, string hostKey, string status);
}
/// <summary>
/// The envelope that crosses the channels: routing fields, a body read as any IMessage type through
/// GetBody&lt;T&gt;, and a Signature. IMessageSignatureService generates and checks that signature.
/// GetBytes gives its byte form, encrypted when asked.
/// </summary>
public interface IMessageEntity
{
    #region properties
    /// <summary>
    /// 请求头，固定长度
    /// </summary>
    string Header { get; set; }
    string ReplayChannelName { get; set; }
    /// <summary>
    /// 接收回执，开启后发送消息成功将收到消息接收方的回执，收到回执则证明消息送达
    /// </summary>
    bool Receipt { get; set; }
    /// <summary>
    /// 商户Id
    /// </summary>
    long MerchId { get; set; }
    MessageFromHostType From { get; }
    string MessageId { get; set; }
    string ContentType { get; }
    string Title { get; }
    /// <summary>
    /// 消息收发的记录时间，从1970-1-1开始的毫秒数，不参与签名
    /// </summary>
    long Time { get; set; }
    string Version { get; set; }
    string Body { get; }
    BodyFormatType BodyFormat { get; }
    string Signature { get; set; }
    /// <summary>
    /// 请求尾
    /// </summary>
    string End { get; }
    string FromIp { get; set; }
    #endregion

    #region methods
    T GetBody<T>() where T : IMessage;

    byte[] GetBytes(bool encrypt = false);
    #endregion
}
/// <summary>
/// The callback of IMessageHandlersFactory.HandleMessageAllAsync receives an entity together with
/// one of these results.
/// </summary>
public interface IMessageHandleResult
{
    #region properties
    bool Success { get; }
    string Message { get; }
    string MessageType { get; }
    IMessageEntity ReplyMessage { get; }
    #endregion
}
/// <summary>
/// MessageType and MessageTypeFullName name the type this handler accepts, the same Type that
/// IMessageHandlersFactory.GetHandlerByMessageType takes.
/// </summary>
public interface IMessageHandlerService : Factory.IExecutorFactoryInnerService<IMessageHandleResult>, Factory.IFactoryInnerService, Core.IService
{
    Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application,IMessageEntity message, IMessageSendChannel sendChannel);

    #region properties

    /// <summary>
    /// 消息类型
    /// </summary>
    Type MessageType { get; }
    /// <summary>
    /// 消息类型名称
    /// </summary>
    string MessageTypeFullName { get; }
    /// <summary>
    /// 主机类型
    /// </summary>
    HostType HostType { get; }
    #endregion
}
/// <summary>
/// GetHandlerByMessageType finds a handler by the message type it accepts, and GetHandler by the
/// handler's own type. HandleMessageAsync handles an entity at once, and PutMessageToQueue takes
/// the same three arguments. HandleMessageAllAsync takes a callback for each entity and its result.
/// </summary>
public interface IMessageHandlersFactory : Factory.IServicesFactory<IMessageHandlerService>, Core.IService
{
    #region properties
    /// <summary>
    /// 是否为空列表
    /// </summary>
    bool IsEmpty { get; }
    #endregion

    #region methods

    /// <summary>
    /// 获取信息
    /// </summary>
    /// <returns></returns>
    object[] GetAllHandlersInfo();

    CancellationToken GetSleepCanncelToken(bool reset);

    IMessageHandlerService GetHandlerByMessageType(Type messageType);
    IMessageHandlerService GetHandler(Type handlerType);
    /// <summary>
    /// 消息反序列化并提交到处理程序
    /// </summary>
    /// <param name="messsage"></param>
    /// <returns></returns>
    Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, IMessageEntity messsage, IMessageSendChannel sendChannel);
    void PutMessageToQueue(IMessageApplication application,IMessageEntity messsage, IMessageSendChannel sendChannel);
    Task HandleMessageAllAsync(Func<IMessageEntity, IMessageHandleResult, Task> callback);
    #endregion
}
public interface IMessageHostAdapterService : Core.IService
{
    // the client channels' settings the Message client app (017 HostedApp) starts with; null or disabled: not used
    IMessageWebSocketClientConfig GetMessageWebSocketClientConfig();
    IMessageHttpClientConfig GetMessageHttpClientConfig();
    IMessagePipeClientConfig GetMessagePipeClientConfig();

    /// <summary>
    /// T must derive from SubscribeMessage, the same bound that UnsubscribeAsync and
    /// PublishAsync&lt;T&gt; use.
    /// </summary>
    Task<Core.ActionExecuteResult> MessageTypeRegisterAsync<T>(string channelName, AuthorizationScope scope) where T : SubscribeMessage;

    /// <summary>
    /// This non-generic form defaults to AuthorizationScope.Public, while SubscribeAsync defaults
    /// to Private.
    /// </summary>
    Task<Core.ActionExecuteResult> MessageTypeRegisterAsync(string channelName, Type msgType, AuthorizationScope scope = AuthorizationScope.Public);

    /// <summary>
    /// 注册已发布消息
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    /// <param name="channelName"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> PublisherRegisterAsync<TMessage>(string channelName) where TMessage : IMessage;

    /// <summary>
    /// 注册已发布消息
    /// </summary>
    /// <param name="channelName"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> PublisherRegisterAsync(string channelName, string messageType, string description);
    /// <summary>
    /// 注册消息订阅
    /// </summary>
    /// <typeparam name="THandler"></typeparam>
    /// <param name="channelName"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> SubscriberRegisterAsync<THandler>(string channelName) where THandler : class, IMessageHandlerService;
    /// <summary>
    /// Non-generic form of SubscriberRegisterAsync&lt;THandler&gt;; handlerType is a plain Type, so
    /// the IMessageHandlerService bound of the generic form is not enforced at compile time.
    /// </summary>
    Task<Core.ActionExecuteResult> SubscriberRegisterAsync(string channelName, Type handlerType);
    /// <summary>
    /// 订阅消息
    /// </summary>
    /// <typeparam name="THandler"></typeparam>
    /// <param name="channelName"></param>
    /// <param name="scope"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> SubscribeAsync<THandler>(string channelName, AuthorizationScope scope = AuthorizationScope.Private) where THandler : class, IMessageHandlerService, new();
    /// <summary>
    /// 获取商户下消息主键列表
    /// </summary>
    /// <returns></returns>
    Task<string[]> GetMessageKeyListAsync(string channelName);
    /// <summary>
    /// 取消订阅
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="channelName"></param>
    /// <param name="desc"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> UnsubscribeAsync<T>(string channelName, string desc) where T : SubscribeMessage;

    /// <summary>
    /// 发布消息
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="msg"></param>
    /// <param name="publishPolicy"></param>
    /// <param name="receipt"></param>
    /// <param name="cronExpression"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> PublishAsync<T>(string channelName, T msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt = true, string cronExpression = "", string desc = "") where T : SubscribeMessage;
    /// <summary>
    /// 发布消息
    /// </summary>
    /// <param name="publishPolicy"></param>
    /// <param name="receipt"></param>
    /// <param name="cronExpression"></param>
    /// <returns></returns>
    Task<Core.ActionExecuteResult> PublishAsync(string channelName, string msgKey, string messageType, string msgBodyString, BodyFormatType formatType, MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt = true, string cronExpression = "", string desc = "");
    Task WriteLogAsync(string channelName, string msg, bool success = true);
}
/// <summary>
/// Adds the server endpoint, a client notify URL and an access token to the common client settings.
/// </summary>
public interface IMessageHttpClientConfig : IMessageClientConfig
{
    /// <summary>
    /// 服务端接收消息的地址
    /// </summary>
    /// <returns></returns>
    string ServerEndpoint { get; }
    string ClientNotifyUrl { get; }
    string AccessToken { get; }
}
/// <summary>
/// Three async logging points, each tied to an owner and an entity: a receipted send, a put to the
/// queue, and a handled result.
/// </summary>
public interface IMessageLogService : Core.IService
{
    Task LogSetReceiptedSendAsync(Core.IOwner owner, IMessageEntity entity);
    Task LogMessageToQueueAsync(Core.IOwner owner, IMessageEntity entity);
    Task LogHandledResultAsync(Core.IOwner owner, IMessageEntity entity, IMessageHandleResult result);
}
public interface IMessagePipeClientConfig : IMessageClientConfig
{
    /// <summary>
    /// <![CDATA[ Host address ]]>
    /// </summary>
    /// <returns></returns>
    string ServerEndpointAddress { get; }
    ///<summary>
    ///<![CDATA[ Port number ]]>
    ///</summary>
    /// <returns></returns>
    int ServerEndpointPort { get; }
}
public interface IMessageReceiveChannel : IMessageChannel
{
    /// <summary>
    /// 消息来源应用
    /// </summary>
    IMessageApplication FromApplication { get; }
    /// <summary>
    /// 消息接收，循环执行
    /// </summary>
    /// <param name="useQueue">false 使用直接发送</param>
    /// <returns></returns>
    Task ReceiveAsync(bool useQueue);
}
/// <summary>
/// Holds the same policy, body format, data, receipt, description and cron text that PublishAsync
/// takes, plus host and authorization fields. IMessageServerAdapterService.AddMessgeSchedule
/// returns one, and GetMessageSchedule finds one by message key.
/// </summary>
public interface IMessageSchedule
{
    long MerchId { get; }
    string HostClientId { get; set; }
    string HostKey { get; set; }
    string Authorization { get; set; }
    string MessageTypeFullName { get; set; }
    MessagePublishPolicy PublishPolicy { get; set; }
    string MessageKey { get; set; }
    BodyFormatType BodyFormat { get; set; }
    string MessageData { get; set; }
    bool Receipt { get; set; }
    string Description { get; set; }
    string CronExpression { get; set; }
    string FromIp { get; set; }
}
public interface IMessageSendChannel : IMessageChannel
{
    object Socket { get; }
    /// <summary>
    /// 通道消息的接收方
    /// </summary>
    IMessageApplication ToApplication { get; }
    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    Task<SendMessageResult> SendAsync(IMessageEntity message);
    /// <summary>
    /// Overload for a bare IMessage instead of a ready entity; both forms return a
    /// SendMessageResult.
    /// </summary>
    Task<SendMessageResult> SendAsync(IMessage message);
}
/// <summary>
/// A send channel that also carries the ServerId exposed by IMessageServer and
/// IMessageServerService.
/// </summary>
public interface IMessageSendChannelInServer : IMessageSendChannel, IMessageChannel
{
    string ServerId { get; }
}
public interface IMessageServer
{
    /// <summary>
    /// 服务Id，在一个主机服务中唯一
    /// </summary>
    string ServerId { get; }
    Task StartListenAsync(Action<IMessageSendChannel> onNewSocket, bool encypt);
}
/// <summary>
/// Joins the login and log contracts with the server's registration, schedule and subscriber calls.
/// Most calls take the Core.IOwner they act for; DecryptAuthorizationCode and AddPublishLog do not.
/// </summary>
public interface IMessageServerAdapterService : IMessageClientLoginService, Core.IService, IMessageLogService
{
    /// <summary>
    /// Takes the concrete MessageEntity, as IMessageServerService.OnReceivedAsync does, with the
    /// protocol it arrived on and the sending client.
    /// </summary>
    Task ReceivedMessageAsync(Core.IOwner owner, MessageEntity entity, ChannelProtocolType protocolType, IMessageClientApplication clientApplication);
    string MessageTypeRegister(Core.IOwner owner, string hostKey, string msgTypeName, string msgTypeGuiId, AuthorizationScope scope, string schema, string description);
    IMessageSchedule AddMessgeSchedule(Core.IOwner owner, string hostKey, MessageEntity entity, MessagePublishPolicy publishPolicy, string cron);
    IMessageSchedule GetMessageSchedule(Core.IOwner owner, string messageKey);
    ISubscriber[] GetSubscribers(Core.IOwner owner, string contentType);
    ISubscriber[] GetAllSubscribers(Core.IOwner owner);
    void SetSubscriberDisabled(Core.IOwner owner, ISubscriber subscriber);
    ISubscriber SubscriberRegister(Core.IOwner owner, string hostKey, string handlerType, string messageType, ChannelProtocolType channelType, string channelName, string description);
    IPublisher PublisherRegister(Core.IOwner owner, string hostKey, string messageType, string description);
    Core.JsonObject DecryptAuthorizationCode(string code);
    void AddPublishLog(IMessageEntity entity, string hostKey, bool success, string msg);
}
public interface IMessageServerApplication : IMessageApplication
{
    /// <summary>
    /// 服务端列表
    /// </summary>
    string[] ServerIds { get; }
    /// <summary>
    /// 是否已启动
    /// </summary>
    bool IsStarted { get; }
}
/// <summary>
/// One server of a given ProtocolType. It keeps client send channels keyed by channel name through
/// Add, Get and Remove, checks and registers clients from their login message, and takes received
/// entities through OnReceivedAsync.
/// </summary>
public interface IMessageServerService : Core.IService
{
    /// <summary>
    /// 服务Id，在一个主机服务中唯一
    /// </summary>
    string ServerId { get; }
    ChannelProtocolType ProtocolType { get; }
    /// <summary>
    /// 消息是否需要加密传输，如果启用安全连接则不加密
    /// </summary>
    bool MessageEncypt { get; }
    /// <summary>
    /// 是否使用队列处理传入消息
    /// </summary>
    bool UseQueun { get; }
    int ClientHeartingInterval { get; }
    IMessageServerApplication ServerApplication { get; }
    IMessageSendChannel[] ClientMessageChannels { get; }
    Task OnReceivedAsync(IMessageSendChannel channel, MessageEntity _msg);
    void AddClientMessageChannel(IMessageSendChannel sendChannel);
    /// <summary>
    /// Takes the channel name the client uses, the value IClientLoginMessage carries as
    /// ChannelNameInClient.
    /// </summary>
    IMessage GetClientConnectedMessage(string channelNameInClient, IMessageSendChannel sendChannel);
    void RemoveClientMessageChannel(string channelName);
    IMessageSendChannel GetClientMessageChannel(string channelName);
    IMessageClientApplication RegisterClientApplication(IClientLoginMessage message, string fromIp);
    bool CheckClientApplication(IClientLoginMessage message);
    void UpdateClientApplicationStatus(string clientId, string hostKey, string status);
}
/// <summary>
/// GenerateSignature returns the text for IMessageEntity.Signature, and CheckSignature compares
/// against it.
/// </summary>
public interface IMessageSignatureService : Core.IService
{
    string GenerateSignature(IMessageEntity entity);
    bool CheckSignature(IMessageEntity entity);
}
public interface IMessageWebSocketClientConfig : IMessageClientConfig
{
    string ServerEndpoint { get; }
}
/// <summary>
/// Unknown is 0, the default; AuthorizeCenter and WebControlCreate both equal Server (2), so From
/// cannot tell them apart after assignment.
/// </summary>
public enum MessageFromHostType
{
    Unknown, Client, Server,
    // the Account plug-in (010): replies of the authorisation center come from a server
    AuthorizeCenter = Server,
    // the Message part (017): scheduled messages the server publishes
    WebControlCreate = Server
}
public interface IPipeServerService : IMessageServerService, Core.IService
{
    IMessageSendChannel AddClientMessageChannel(string channelName, System.Net.Sockets.Socket socket, IMessageClientApplication toApp, bool encrypt = false);
}
/// <summary>
/// IPublisherService.SubmitPublishMessageRequest accepts either this type or a plain IMessage with
/// the same settings passed as separate arguments.
/// </summary>
public interface IPublishMessage : IMessage
{
    /// <summary>
    /// 消息体
    /// </summary>
    Core.JsonObject MessageBody { get; }
    MessagePublishPolicy PublishPolicy { get; set; }
    /// <summary>
    /// 交给引擎定时发布的字符串描述， 如： Once 2023-01-05 17:23:00 、 Daily 15:30
    /// </summary>
    string CronExpression { get; set; }
    string Description { get; set; }
}
public interface IPublisher
{
    long Id { get; }
    /// <summary>
    /// 用户标识：商户Id或平台端对应多个应用的区分Id
    /// </summary>
    long MerchId { get; }
    string HostClientId { get; set; }
    string HostKey { get; set; }
    string MessageTypeFullName { get; set; }
    /// <summary>
    /// 是否禁用
    /// </summary>
    bool Disabled { get; set; }
}
public interface IPublisherService : Core.IService
{
    Task PublisherRegister<TMessage>() where TMessage : IMessage;
    Task PublisherRegister(string messageType, string description = null);
    Task SubmitPublishMessageRequest(IMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt = true, string cronExpression = "", string desc = "");
    Task SubmitPublishMessageRequest(IPublishMessage message);
    /// <summary>
    /// Returns the SendMessageResult of the send, while SubmitPublishMessageRequest returns a bare
    /// Task.
    /// </summary>
    Task<SendMessageResult> SendMessageAsync(IPublishMessage message);
}
/// <summary>
/// None is 0, Once is 1 and All is 2, and the aliases take these values, e.g. Queue and Single both
/// equal Once; the Text attributes sit only on the three real members.
/// </summary>
public enum MessagePublishPolicy
{
    [Attributes.Text("不发送", Core.LangCode.zh_CN)]
    None,
    [Attributes.Text("仅向一个订阅者发送", Core.LangCode.zh_CN)]
    Once,
    [Attributes.Text("向所有订阅者发送", Core.LangCode.zh_CN)]
    All,
    // the names the Message part (017) and SAAS (023) use
    Single = Once, First = Once, OnlyOnce = Once, Queue = Once, Broadcast = All, Pushlish = All
}
/// <summary>
/// One subscription: which host and client subscribed to which message type, over which protocol
/// and channel, on which server.
/// </summary>
public interface ISubscriber
{
    string Key { get; set; }
    string HostKey { get; set; }
    string HostClientId { get; set; }
    string MessageTypeFullName { get; set; }
    /// <summary>
    /// 订阅渠道
    /// </summary>
    ChannelProtocolType ChannelType { get; set; }
    /// <summary>
    /// 订阅的通道名称
    /// </summary>
    string SubscribeChannel { get; set; }
    /// <summary>
    /// 禁用该订阅
    /// </summary>
    bool Disabled { get; set; }
    string ServerId { get; set; }
}
/// <summary>
/// The new() constraint, as in IMessageHostAdapterService.SubscribeAsync, lets the handler be
/// created with new THandler().
/// </summary>
public interface ISubscriberService : Core.IService
{
    Task Subscribe<THandler>() where THandler : class, IMessageHandlerService, new();
}

public interface IWebSocketServerService : IMessageServerService, Core.IService
{
    //添加消息接收通道
    IMessageSendChannel AddClientMessageChannel(string channelName, System.Net.WebSockets.WebSocket socket, IMessageClientApplication toApp, bool encrypt = false);
}
