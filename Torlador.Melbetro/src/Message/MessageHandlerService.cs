/*
 * Lets a caller-supplied delegate act as the message handler for T, so handlers can be registered
 * without subclassing. The constructor fixes the host key and host role. The base class calls the
 * typed HandleMessageAsync after its checks, and that method awaits the delegate, turning any
 * exception into a logged failure result.
 */
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message
{
    public class MessageHandlerService<T> : BaseMessageHandlerService<T> where T : SubscribeMessage, new()
    {
        private HostType _hostType = HostType.Client;
        private Func<IMessageApplication, T, IMessageSendChannel, Task<IMessageHandleResult>> _messageAction;

        public override string Key
        {
            get
            {
                // Appending the delegate's hash code lets several delegate-based handlers for the
                // same T get distinct keys, which the type-based base key alone would not allow.
                return base.Key + "_" + _messageAction.GetHashCode();
            }
        }

        public override HostType HostType
        {
            get
            {
                return _hostType;
            }
        }

        public MessageHandlerService(string hostKey, HostType type, Func<IMessageApplication, T, IMessageSendChannel, Task<IMessageHandleResult>> messageHandleAction) : base(hostKey)
        {
            if (messageHandleAction == null)
            {
                throw new ArgumentNullException(nameof(messageHandleAction));
            }
            _hostType = type;
            _messageAction = messageHandleAction;
        }

        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, T message, IMessageSendChannel sendChannel)
        {
            IMessageHandleResult result = null;
            var msgType = typeof(T).FullName;
            try
            {
                if (_messageAction != null)
                {
                    result = await _messageAction(application, message, sendChannel);
                }
                else
                {
                    result = new MessageHandleResult<T>(false, "没有处理方法，消息类型：" + msgType);
                }
            }
            catch (System.Exception ex)
            {
                // The full exception text goes only to the log, and the caller receives a generic
                // failure message naming the message type.
                LogError(Core.MetaCodes.HandleMessageError, Log.LogSource.Operation, msgType, ex.ToString());
                result = new MessageHandleResult<T>(false, "处理发生异常，消息类型：" + msgType);
            }

            return result;
        }

        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
