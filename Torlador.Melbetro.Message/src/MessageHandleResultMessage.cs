/*
 * Reports whether handling of another message succeeded, and links back to that message through
 * ForMessageKey. Both constructors give the instance a new GUID as its own Key. The host key comes
 * either from the caller or from SysMonitor.GetHostKey. GetText joins three parts: the outcome
 * word, the Message text (or a placeholder when it is empty), and ForMessageKey.
 */
using System;
using Torlador.Melbetro;

using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息处理结果消息
    /// </summary>
    [MessageSchemaBound(typeof(IMessageHandleResultMessage))]
    [MyClass("消息处理结果消息")]
    sealed class MessageHandleResultMessage : IMessageHandleResultMessage
    {

        /// <summary>
        /// 回执开关(把此置为false则<see cref="IMessageReceiptedMessage"/>对发送方无效)
        /// </summary>
        public bool DefaultReceipt { get; set; } = false;

        /// <summary>
        /// 消息处理成功或失败
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 消息的唯一标识
        /// </summary>
        public string Key { get; private set; } = string.Empty;

        /// <summary>
        /// 继承实现
        /// </summary>
        public string HostKey { get; private set; } = string.Empty;

        /// <summary>
        /// 被处理的消息的唯一标识
        /// </summary>
        public string ForMessageKey { get; set; } = string.Empty;

        /// <summary>
        /// 处理结果描述
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        /// <param name="hostKey">标识主机</param>
        public MessageHandleResultMessage(string hostKey)
        {
            // A fresh GUID on every construction, so two results for the same ForMessageKey still
            // carry distinct keys.
            this.Key = Guid.NewGuid().ToString();

            // Stored as given, with no null or empty check.
            this.HostKey = hostKey;
        }

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        public MessageHandleResultMessage()
        {
            this.Key = Guid.NewGuid().ToString();

            // The parameterless form takes the host key from SysMonitor.GetHostKey instead of from
            // the caller.
            this.HostKey = SysMonitor.GetHostKey();
        }

        /// <summary>
        /// 继承实现
        /// </summary>
        /// <returns></returns>
        public string GetText() => $"{(this.Success ? "成功" : "失败")},{(string.IsNullOrEmpty(this.Message) ? "<无描述>" : this.Message)},消息唯一标识:{this.ForMessageKey}";
    }
}
