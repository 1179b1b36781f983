/*
 * Base class for singleton message handlers bound to one subscribed message type, TMessage. A
 * dispatcher calls ExecuteAsync with positional arguments, and it forwards them to the public
 * HandleMessageAsync. That method checks the signature if a signature service is available, then
 * compares the entity's content type with TMessage's full name and checks that the message came
 * from the opposite host role. It then deserializes the body and passes it to the abstract typed
 * overload that subclasses implement. Each failed check returns an unsuccessful result rather than
 * throwing.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 接口处理服务基类
    /// </summary>
    public abstract class BaseMessageHandlerService<TMessage> : BaseService, IMessageHandlerService where TMessage : SubscribeMessage, new()
    {
        /// <summary>
        /// 宿主类型
        /// </summary>
        public abstract HostType HostType { get; }

        /// <summary>
        /// 生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.Sington;
            }
        }

        /// <summary>
        /// 服务Key
        /// </summary>
        public virtual string Key
        {
            get
            {
                // The key is derived from the runtime subclass type, not from the instance, so
                // instances of the same subclass get the same key unless a subclass overrides
                // this.
                return this.GetType().TypeGuid().ToString();
            }
        }

        /// <summary>
        /// 宿主唯一标识
        /// </summary>
        public string HostKey { get; private set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public virtual bool IsEnable { get; set; } = true;

        /// <summary>
        /// 订阅的消息类型
        /// </summary>
        public Type MessageType { get; } = typeof(TMessage);

        /// <summary>
        /// 订阅的消息类型全名
        /// </summary>
        public string MessageTypeFullName { get; } = typeof(TMessage).FullName;

        /// <summary>
        /// 初始化
        /// </summary>
        public BaseMessageHandlerService() : base(false)
        {
            // Without an explicit key, the host key is taken from SysMonitor, so every handler
            // built this way shares the current host's identity.
            this.HostKey = SysMonitor.GetHostKey();
            this.Priority = 1;
        }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="hostKey">宿主唯一标识</param>
        public BaseMessageHandlerService(string hostKey) : base(false)
        {
            this.HostKey = hostKey;
            this.Priority = 1;
        }

        public async Task<IMessageHandleResult> ExecuteAsync(params object[] args)
        {
            // Arguments must come in the order application, entity, channel; fewer than three
            // throws an index error, and wrong types throw a cast error.
            return await HandleMessageAsync((IMessageApplication)args[0], (IMessageEntity)args[1], (IMessageSendChannel)args[2]);
        }

        public async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel)
        {
            // The signature check is optional and is skipped entirely when no
            // IMessageSignatureService resolves.
            var sig = GetService<IMessageSignatureService>();
            if (sig != null && !sig.CheckSignature(messageEntity))
            {
                return new MessageHandleResult<TMessage>(false, "消息处理失败：签名验证错误");
            }

            // The exact comparison runs first, and the lowercase comparison is a fallback, so
            // "a.B" matches a handler for "A.b".
            if (messageEntity.ContentType == MessageTypeFullName || messageEntity.ContentType.ToLower() == MessageTypeFullName.ToLower())
            {
                //判定消息来源与处理程序宿主角色是否匹配
                if ((messageEntity.From == MessageFromHostType.Server && this.HostType == HostType.Client) || (messageEntity.From == MessageFromHostType.Client && this.HostType == HostType.Server))
                {
                    TMessage targetMessage = messageEntity.GetBody<TMessage>();
                    return await HandleMessageAsync(application, targetMessage, sendChannel);
                }
                else
                {
                    // Reached for any role pairing other than Server to Client or Client to
                    // Server, for example a Server-sent message arriving at a Server-hosted
                    // handler.
                    return new MessageHandleResult<TMessage>(false, $"消息来源({messageEntity.From.ToString()})与处理程序宿主角色({this.HostType.ToString()})不匹配。");
                }
            }
            // Reached only when the content type differs from TMessage's full name even when case
            // is ignored.
            return new MessageHandleResult<TMessage>(false, $"处理服务MessageType({MessageTypeFullName})与消息类型不匹配\r\n消息类型：{messageEntity.ContentType}");
        }

        /// <summary>
        /// 处理消息,返回值为应答消息，如果没有应答消息，返回NULL
        /// </summary>
        /// <param name="application">消息应用</param>
        /// <param name="message">消息</param>
        /// <param name="sendChannel">发送通道</param>
        protected abstract Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, TMessage message, IMessageSendChannel sendChannel);
    }
}
