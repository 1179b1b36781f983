using System;
using Torlador.Melbetro;

using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 服务端确认消息已接收成功消息
    /// </summary>
    [MessageSchemaBound(typeof(IMessageReceiptedFromServerMessage))]
    [MyClass("服务端确认消息已接收成功消息")]
    sealed class MessageReceiptedFromServerMessage : IMessageReceiptedFromServerMessage
    {

        /// <summary>
        /// 继承<see cref="IMessageReceiptedMessage"/>
        /// </summary>
        public string MessageId { get; set; } = string.Empty;

        /// <summary>
        /// 继承<see cref="IMessageReceiptedMessage"/>
        /// </summary>
        public string ReceivedMessageId { get; set; } = string.Empty;

        /// <summary>
        /// 继承<see cref="IMessageReceiptedMessage"/>
        /// </summary>
        public string ReceivedMessageType { get; set; } = string.Empty;

        /// <summary>
        /// 继承<see cref="IMessageReceiptedMessage"/>
        /// </summary>
        public long Time { get; set; }
        /// <summary>
        /// 继承<see cref="IMessageReceiptedMessage"/>
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 继承实现
        /// </summary>
        public string Key { get; private set; } = string.Empty;

        /// <summary>
        /// 继承实现
        /// </summary>
        public string HostKey { get; private set; } = string.Empty;
        /// <summary>
        /// 继承实现
        /// </summary>
        public bool DefaultReceipt { get; private set; }

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        public MessageReceiptedFromServerMessage()
        {
            // The receipt has its own GUID key, separate from MessageId and ReceivedMessageId.
            this.Key = Guid.NewGuid().ToString();

            // The host key is stamped from this process, so server receipts carry the server's
            // host key.
            this.HostKey = SysMonitor.GetHostKey();
        }

        /// <summary>
        /// 继承实现
        /// </summary>
        /// <returns></returns>
        public string GetText() => this.ReceivedMessageType + " |" + this.ReceivedMessageId;
    }
}
