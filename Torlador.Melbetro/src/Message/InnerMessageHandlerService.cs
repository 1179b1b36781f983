/*
 * Base for in-process handlers that accept only TMessage messages. The public HandleMessageAsync
 * checks the signature when a signature service resolves, then matches the content type against
 * TMessage's full name, then checks that the sender side fits HostType. Only after all three
 * checks pass does it deserialize the body and pass it to the subclass's protected overload. Each
 * rejection comes back as a failed MessageHandleResult, not an exception.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 进程内消息消费服务(不需要开启SocketServer,内部直接使用)
    /// 说明：只接收类型为TMessage的消息
    /// </summary>
    /// <typeparam name="TMessage">消息类型</typeparam>
    public abstract class InnerMessageHandlerService<TMessage> : BaseService
        where TMessage : IMessage, new() 
    {
        #region 属性

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        /// <summary>
        /// 消息类型
        /// </summary>
        public Type MessageType { get; private set; }

        /// <summary>
        /// 后台服务宿主HostKey
        /// </summary>
        public string HostKey { get; private set; }

        /// <summary>
        /// 服务唯一识别号
        /// </summary>
        public virtual string Key { get;private set; } = "";

        /// <summary>
        /// 消息处理服务宿主角色身份
        /// </summary>
        public abstract HostType HostType { get; }

        public virtual bool IsEnable { get; set; } = true;

        public string SchemaKey { get; private set; } = "";

        /// <summary>
        /// 处理的消息类型
        /// </summary>
        public string MessageTypeFullName { get; private set; } = "";
        #endregion


        public InnerMessageHandlerService():base(false)
        {
            // Key is derived from the concrete handler subclass (GetType()), not from TMessage.
            Key = this.GetType().TypeGuid().ToString();
            HostKey = SysMonitor.GetHostKey();
            MessageType = typeof(TMessage);
            MessageTypeFullName = typeof(TMessage).FullName;
            Priority = 1;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, except the host key is supplied instead of
        /// read from SysMonitor.
        /// </summary>
        public InnerMessageHandlerService(string hostKey):base(false)
        {
            Key = this.GetType().TypeGuid().ToString();
            HostKey = hostKey;
            MessageType = typeof(TMessage);
            MessageTypeFullName = typeof(TMessage).FullName;
            Priority = 1;
        }

        public async Task<IMessageHandleResult> ExecuteAsync(params object[] args)
        {
            // Arguments are positional: application, message entity, send channel. Fewer than
            // three throws IndexOutOfRangeException, and a wrongly typed argument throws
            // InvalidCastException before any check runs.
            return await HandleMessageAsync((IMessageApplication)args[0], (IMessageEntity)args[1], (IMessageSendChannel)args[2]);
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="application">服务应用程序信息</param>
        /// <param name="messageEntity">消息实体</param>
        /// <param name="sendChannel">发送消息通道</param>
        /// <returns>消息处理结果</returns>
        public async Task<IMessageHandleResult> HandleMessageAsync(
            IMessageApplication application,
            IMessageEntity messageEntity,
            IMessageSendChannel sendChannel)
        {
            //签名比对
            var signatureService = GetService<IMessageSignatureService>();
            // Signature checking is optional: when no IMessageSignatureService resolves, the
            // message goes straight to the type check.
            if (signatureService != null)
            {
                if (signatureService.CheckSignature(messageEntity) == false)
                {
                    return new MessageHandleResult<TMessage>(false, "消息处理失败：签名验证错误", null);
                }
            }

            //检测是否为该应用的执行消息
            if (messageEntity.ContentType.Equals(MessageTypeFullName) || messageEntity.ContentType.ToLower().Equals(this.MessageTypeFullName.ToLower()))
            {
                // The sender must be on the side opposite this handler's role: a Client handler
                // takes only Server-sent messages, and a Server handler takes only Client-sent
                // ones; any other pairing is rejected with both values in the text.
                if ((messageEntity.From == MessageFromHostType.Server && this.HostType == HostType.Client) ||
                    (messageEntity.From == MessageFromHostType.Client && this.HostType == HostType.Server))
                {
                    // Overload resolution picks the protected abstract HandleMessageAsync here
                    // because msg is typed as TMessage, not IMessageEntity.
                    var msg = messageEntity.GetBody<TMessage>();
                    return await HandleMessageAsync(application, msg, sendChannel);
                }
                else
                {
                    return new MessageHandleResult<TMessage>(
                        false,
                        $"消息来源({messageEntity.From.ToString()})与处理程序宿主角色({this.HostType.ToString()})不匹配。",
                        null);
                }

            }
            else
            {
                // Reached only when ContentType differs from TMessage's full name even ignoring
                // case; for example "my.ns.ordermessage" still matches My.Ns.OrderMessage above.
                return new MessageHandleResult<TMessage>(
                        false,
                        $"处理服务MessageType({MessageTypeFullName})与消息类型不匹配\r\n消息类型：{messageEntity.ContentType}",
                        null);
            }
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="application">应用实体</param>
        /// <param name="message">消息类型（<see cref="TMessage"/>）实体</param>
        /// <param name="sendChannel">发送消息通道</param>
        /// <returns>消息处理结果</returns>
        protected abstract Task<IMessageHandleResult> HandleMessageAsync(
            IMessageApplication application,
            TMessage message,
            IMessageSendChannel sendChannel);

    }
}
