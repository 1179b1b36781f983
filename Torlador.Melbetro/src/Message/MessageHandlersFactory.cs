/*
 * Queues incoming messages and passes each one to registered handler services, each of which
 * accepts only its own message type and host type. PutMessageToQueue adds a message and, when no
 * drain is running, cancels the shared sleep token so a waiter wakes. HandleMessageAllAsync then
 * sets the working flag, handles every queued item and hands each result to a callback.
 * HandleMessageAsync passes application, entity and channel to the base executor, and
 * OnInnerServiceExecuteAsync and the GetAllInnerServices override read them back from args in that
 * order. The remaining types are message base classes, a send result and a target-type attribute.
 */
namespace Torlador.Melbetro.Message {
    public class MessageHandlersFactory : Torlador.Melbetro.Factory.ExecutorServicesFactoryBase<IMessageHandlerService, IMessageHandleResult>, IMessageHandlersFactory, Torlador.Melbetro.Factory.IServicesFactory<IMessageHandlerService>, Torlador.Melbetro.Core.IService {
        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope {
            get {
                return Torlador.Melbetro.Core.ServiceLifeScope.Sington;
            }
        }

        public bool IsEmpty {
            get {
                return this.MessageCacheQueue.IsEmpty;
            }
        }

        public override Torlador.Melbetro.Factory.ServiceExecutePolicy ExecutePolicy {
            get;
            set;
        } = Torlador.Melbetro.Factory.ServiceExecutePolicy.All;
        /// <summary>
        /// True only while HandleMessageAllAsync is draining. PutMessageToQueue reads it to skip
        /// the wake-up, because the running loop picks up new items anyway.
        /// </summary>
        private bool _is_working;

        private IMessageCacheQueue MessageCacheQueue {
            get;
            set;
        } = new MessageCacheQueue();

        /// <summary>
        /// Cancelled to wake a sleeper, not to stop work. GetSleepCanncelToken swaps in a new
        /// source once this one has fired.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationToken = new System.Threading.CancellationTokenSource();

        public MessageHandlersFactory() : base(System.Array.Empty<IMessageHandlerService>()) {
        }

        public object[] GetAllHandlersInfo() {
            // Each entry describes one handler. MessageType comes from the first generic argument
            // of the handler's direct base type, so a handler whose base type is not generic
            // throws here. The descriptions are null when the MyClass attribute is absent.
            object[] handlersInfo = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(GetAllInnerServices(), (IMessageHandlerService p) => {
                return new {
                    HandlerType = p.GetType().FullName,
                    HostType = p.HostType.ToString(),
                    Description = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<Torlador.Melbetro.Attributes.MyClassAttribute>(p.GetType())?.Description,
                    MessageType = p.GetType().BaseType.GenericTypeArguments[0].FullName,
                    MessageTypeDescription = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<Torlador.Melbetro.Attributes.MyClassAttribute>(p.GetType().BaseType)?.Description
                };
            }));
            return handlersInfo;
        }

        public IMessageHandlerService GetHandlerByMessageType(System.Type messageType) {
            // Compares Type values exactly. When several handlers share a message type, the first
            // in the unfiltered list wins; null means none matched.
            return System.Linq.Enumerable.FirstOrDefault<IMessageHandlerService>(System.Linq.Enumerable.Where<IMessageHandlerService>(base.GetAllInnerServices(), (IMessageHandlerService p) => {
                return p.MessageType == messageType;
            }));
        }

        public IMessageHandlerService GetHandler(System.Type handlerType) {
            // The lookup key is the handler type's TypeGuid string, the same form the log
            // providers return as Key.
            return base.GetInnerService(handlerType.TypeGuid().ToString(), isNew: false);
        }

        public System.Threading.CancellationToken GetSleepCanncelToken(bool reset = false) {
            // A fired or reset source is replaced, so a caller after a wake-up gets a token that
            // is not yet cancelled. For example, a message arrives while idle, the token is
            // cancelled, the waiter wakes, and its next call here gets a fresh token.
            if (_cancellationToken.IsCancellationRequested || reset) {
                _cancellationToken = new System.Threading.CancellationTokenSource();
            }
            return _cancellationToken.Token;
        }

        public void PutMessageToQueue(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel) {
            this.MessageCacheQueue.Enqueue(application, messageEntity, sendChannel);
            // No cancel is issued during a drain, since the loop re-reads Count. The cancellation
            // check keeps Cancel from being called twice on one source.
            if (!_is_working && _cancellationToken != null && !_cancellationToken.IsCancellationRequested) {
                _cancellationToken.Cancel();
            }
        }

        /// <summary>
        /// Drains until the queue reports empty, including items enqueued during processing; a null
        /// dequeue is skipped. If a handler or the callback throws, the working flag is cleared
        /// before the exception propagates, so enqueues still wake the sleeper.
        /// </summary>
        public async System.Threading.Tasks.Task HandleMessageAllAsync(System.Func<IMessageEntity, IMessageHandleResult, System.Threading.Tasks.Task> callback) {
            _is_working = true;
            try {
            while (this.MessageCacheQueue.Count > 0) {
                IMessageCacheQueueItem messageCacheQueueItem = this.MessageCacheQueue.Dequeue();
                if (messageCacheQueueItem != null) {
                    IMessageHandleResult handleResult = await this.HandleMessageAsync(messageCacheQueueItem.Application, messageCacheQueueItem.MessageEntity, messageCacheQueueItem.SendMessageChannel);
                    // The callback is awaited before the next dequeue, so items are handled one at
                    // a time.
                    await callback.Invoke(messageCacheQueueItem.MessageEntity, handleResult);
                }
            }
            } finally {
                _is_working = false;
            }
        }

        public async System.Threading.Tasks.Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel) {
            IMessageHandleResult handleResult = await base.InnerServiceExecuteAsync(application, messageEntity, sendChannel);
            // A null result is replaced by a failed one, so callers never receive null.
            if (handleResult == null) {
                handleResult = new MessageHandleResult(messageEntity.ContentType, success: false, "消息处理失败:无返回结果，检查是否注册相应Handler", null);
            }
            if (!handleResult.Success) {
                this.LogError(Torlador.Melbetro.Core.MetaCodes.MessageHandleFailed, handleResult.Message, handleResult.MessageType);
            }
            return handleResult;
        }

        protected override async System.Threading.Tasks.Task<Torlador.Melbetro.Factory.InnerServiceExecuteResult<IMessageHandleResult>> OnInnerServiceExecuteAsync(IMessageHandlerService handler, params object[] args) {
            IMessageApplication messageApplication = (IMessageApplication)args[0];
            IMessageEntity messageEntity = (IMessageEntity)args[1];
            IMessageSendChannel messageSendChannel = (IMessageSendChannel)args[2];
            // HostType is a flag set: a Client application needs the Client bit and a Server
            // application needs the Server bit, and other application types skip both checks. For
            // example, a handler with only Server set gets a mismatch result for a Client
            // application.
            if (messageApplication.Type == ApplicationType.Client && (handler.HostType & HostType.Client) == 0) {
                IMessageHandleResult hostMismatchResult = new MessageHandleResult(messageEntity.ContentType, success: false, $"HostType不匹配，宿主程序类型:{messageApplication.Type},处理程序({handler.GetType().FullName})类型:{handler.HostType}", null);
                return new Torlador.Melbetro.Factory.InnerServiceExecuteResult<IMessageHandleResult>(hostMismatchResult, hangup: false);
            }
            if (messageApplication.Type == ApplicationType.Server && (handler.HostType & HostType.Server) == 0) {
                IMessageHandleResult hostMismatchResult = new MessageHandleResult(messageEntity.ContentType, success: false, $"HostType不匹配，宿主程序类型:{messageApplication.Type},处理程序({handler.GetType().FullName})类型:{handler.HostType}", null);
                return new Torlador.Melbetro.Factory.InnerServiceExecuteResult<IMessageHandleResult>(hostMismatchResult, hangup: false);
            }
            // Compares case-insensitively through ToLower, the same way the GetAllInnerServices
            // filter does.
            if (messageEntity.ContentType.ToLower() == handler.MessageTypeFullName.ToLower()) {
                IMessageHandleResult rs;
                try {
                    rs = await handler.HandleMessageAsync(messageApplication, messageEntity, messageSendChannel);
                    // A reply goes back through the same channel only when the handler returned a
                    // result that carries a ReplyMessage.
                    if (rs != null && rs.ReplyMessage != null) {
                        await messageSendChannel.SendAsync(rs.ReplyMessage);
                    }
                } catch (System.Exception ex) {
                    rs = new MessageHandleResult(messageEntity.ContentType, success: false, "发生异常：" + ex.Message, null);
                    System.Console.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "【Error】【用户操作】-【消息处理发生异常】" + ex.ToString());
                }
                // Every path returns hangup: false to the base executor, even when the handler
                // succeeded; the handler's own result carries the real outcome.
                return new Torlador.Melbetro.Factory.InnerServiceExecuteResult<IMessageHandleResult>(rs, hangup: false);
            }
            IMessageHandleResult typeMismatchResult = new MessageHandleResult(messageEntity.ContentType, success: false, $"消息类型({messageEntity.ContentType})与处理程序类型({handler.GetType().FullName})不匹配", null);
            return new Torlador.Melbetro.Factory.InnerServiceExecuteResult<IMessageHandleResult>(typeMismatchResult, hangup: false);
        }

        public override IMessageHandlerService[] GetAllInnerServices(params object[] args) {
            IMessageHandlerService[] allInnerServices = base.GetAllInnerServices(args);
            // With no args the unfiltered list comes back, which is how GetHandlerByMessageType
            // and GetAllHandlersInfo see every handler.
            if (args == null || args.Length == 0) {
                return allInnerServices;
            }
            // args[1] is the entity in HandleMessageAsync's order. Only handlers whose
            // MessageTypeFullName matches its ContentType ignoring case are kept, so content type
            // "a.b.Ping" keeps a handler for "A.B.PING".
            if (args.Length > 1 && args[1] is IMessageEntity) {
                IMessageEntity messageEntity = (IMessageEntity)args[1];
                return System.Linq.Enumerable.ToArray<IMessageHandlerService>(System.Linq.Enumerable.Where<IMessageHandlerService>(allInnerServices, (IMessageHandlerService p) => p.MessageTypeFullName.ToLower() == messageEntity.ContentType.ToLower()));
            }
            return allInnerServices;
        }

        /// <summary>
        /// This factory offers no monitor info; callers get null.
        /// </summary>
        public override Torlador.Melbetro.Core.IMonitorInfo GetMonitorInfo() {
            return null;
        }
    }

    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public abstract class PublishMessage : IPublishMessage, IMessage {
        /// <summary>
        /// Properties marked JsonIgnore stay out of System.Text.Json output, which leaves HostKey
        /// and Key as the serialized members declared here.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public bool DefaultReceipt { get; set; }

        public string HostKey { get; protected set; } = "";


        public string Key { get; protected set; } = "";


        [System.Text.Json.Serialization.JsonIgnore]
        public MessagePublishPolicy PublishPolicy { get; set; } = MessagePublishPolicy.All;


        /// <summary>
        /// Rebuilt from the current object on every read, so it reflects later property changes.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public Torlador.Melbetro.Core.JsonObject MessageBody => Torlador.Melbetro.Helpers.JsonHelper.GetJsonObject(this);

        [System.Text.Json.Serialization.JsonIgnore]
        public string CronExpression { get; set; } = "";


        [System.Text.Json.Serialization.JsonIgnore]
        public string Description { get; set; } = "";


        /// <summary>
        /// Takes the host key from SysMonitor.GetHostKey when the message is constructed.
        /// </summary>
        public PublishMessage(string key) : this(key, SysMonitor.GetHostKey()) {
        }

        public PublishMessage(string key, string hostKey) {
            Key = key;
            HostKey = hostKey;
        }

        public virtual string GetText() {
            return Description;
        }
    }

    public class SendMessageResult {
        public bool Success { get; private set; }

        public string Message { get; private set; } = "";


        public object Data { get; private set; }

        public SendMessageResult(bool success, string message = "", object data = null) {
            Success = success;
            Message = message;
            Data = data;
        }

        /// <summary>
        /// A null Message prints as an empty string.
        /// </summary>
        public override string ToString() {
            return Message ?? "";
        }
    }

    public abstract class SubscribeMessage : IMessage {
        public abstract bool DefaultReceipt { get; set; }

        public string HostKey { get; set; }

        /// <summary>
        /// Each instance gets a new random GUID key unless the key constructor sets one.
        /// </summary>
        public string Key { get; set; } = System.Guid.NewGuid().ToString();


        public SubscribeMessage() {
        }

        public SubscribeMessage(string key) {
            Key = key;
        }

        public abstract string GetText();

        /// <summary>
        /// Defers to the abstract GetText, so each derived type decides its printed form.
        /// </summary>
        public override string ToString() {
            return GetText();
        }
    }

    [Torlador.Melbetro.Attributes.MyClass("绑定目标消息类型", Torlador.Melbetro.Attributes.MyClassAttribute.ClassType.Attribute, Torlador.Melbetro.Attributes.MyClassAttribute.UsingMode.Manual)]
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TargetMessageTypeAttribute : System.Attribute {
        public string MessageType { get; private set; }

        public TargetMessageTypeAttribute(string msgType) {
            MessageType = msgType;
        }
    }
}
