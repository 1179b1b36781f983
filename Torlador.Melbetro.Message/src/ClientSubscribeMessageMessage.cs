using System;
using Torlador.Melbetro;

using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 客户端向TaskAxle服务器发出订阅某一个消息
    /// </summary>
    [MessageSchemaBound(typeof(IClientSubscribeMessageMessage))]
    [MyClass("订阅消息的消息")]
    sealed class ClientSubscribeMessageMessage : IClientSubscribeMessageMessage
    {

        /// <summary>
        /// 继承实现
        /// </summary>
        public string Key { get; private set; } = string.Empty;

        /// <summary>
        /// 继承实现
        /// </summary>
        public string HostKey { get; private set; } = string.Empty;

        /// <summary>
        /// 消息处理服务类型名称
        /// </summary>
        public string HandlerType { get; set; } = string.Empty;
        /// <summary>
        /// 日志描述
        /// </summary>
        public string MessageTypeName { get; set; } = string.Empty;

        /// <summary>
        /// 消息通道名称
        /// </summary>
        public string ChannelName { get; set; } = string.Empty;
        /// <summary>
        /// 日志描述
        /// </summary>
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        public ClientSubscribeMessageMessage()
        {
            // A new GUID per message, so each subscribe request is distinct even for the same
            // handler and channel.
            this.Key = Guid.NewGuid().ToString();

            this.HostKey = SysMonitor.GetHostKey();
        }

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        /// <param name="hostKey">主机标识</param>
        /// <param name="handlerType">消息处理服务类型</param>
        /// <param name="msgSchemaKey">消息处理服务要处理的消息类型名称</param>
        /// <param name="channelName">服务通道名称</param>
        /// <param name="description">备注</param>
        public ClientSubscribeMessageMessage(string hostKey, Type handlerType, string msgSchemaKey, string channelName, string description)
        {
            // This overload takes the host key from the caller instead of the local process, so it
            // can describe a subscription on behalf of another host.
            this.Key = Guid.NewGuid().ToString();
            this.HostKey = hostKey;
            // FullName is null for generic parameters and some open generic types; the
            // null-forgiving operator only silences the warning and stores null.
            this.HandlerType = handlerType.FullName!;
            // The handled message type's full name: the server keeps the subscriber under it.
            this.MessageTypeName = msgSchemaKey;
            this.ChannelName = channelName;
            this.Description = description;
        }
        /// <summary>
        /// 继承实现
        /// </summary>
        /// <returns></returns>
        public string GetText() => this.MessageTypeName + " by channel [" + this.ChannelName + "]";

        /// <summary>
        /// 回执开关(把此置为false则<see cref="IMessageReceiptedMessage"/>对发送方无效)
        /// </summary>
        public bool DefaultReceipt { get; set; } = false;
    }
}
