using System;
using Torlador.Melbetro;

using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 客户端确认消息已接收成功消息
    /// </summary>
    [MyClass("客户端确认消息已接收成功消息")]
    sealed class MessageReceiptedFromClientMessage : IMessageReceiptedFromClientMessage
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
        public bool DefaultReceipt
        {
            // A receipt never asks for a receipt of its own, which keeps acknowledgements from
            // looping.
            get => false;
            // Writes are discarded so that deserialized input cannot turn receipts back on.
            set { }
        }

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        public MessageReceiptedFromClientMessage()
        {
            // The receipt gets its own key; the acknowledged message is named by
            // ReceivedMessageId.
            this.Key = Guid.NewGuid().ToString();

            // The host key is the local process's, even when the receipt is rebuilt from client
            // data.
            this.HostKey = SysMonitor.GetHostKey();
        }

        /// <summary>
        /// 继承实现
        /// </summary>
        /// <returns></returns>
        public string GetText() => this.ReceivedMessageType + " | " + this.ReceivedMessageId;
    }
}
