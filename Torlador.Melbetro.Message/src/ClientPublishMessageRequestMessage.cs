using System;
using Torlador.Melbetro;

using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 客户端请求发布消息
    /// </summary>
    [MessageSchemaBound(typeof(IClientPublishMessageRequestMessage))]
    [MyClass("客户端请求发布消息的消息")]
    sealed class ClientPublishMessageRequestMessage : IClientPublishMessageRequestMessage
    {
        /// <summary>
        /// 消息发布策略
        /// </summary>
        public MessagePublishPolicy PublishPolicy { get; set; } = MessagePublishPolicy.Single;

        /// <summary>
        /// 继承实现<see cref="IMessage.Key"/>
        /// </summary>
        public string Key { get; private set; } = string.Empty;

        /// <summary>
        /// 继承实现<see cref="IMessage.HostKey"/>
        /// </summary>
        public string HostKey { get; private set; } = string.Empty;
        /// <summary>
        /// 消息模式标识
        /// </summary>
        public string SchemaKey { get; set; } = string.Empty;
        /// <summary>
        /// 消息类型
        /// </summary>
        public string MessageType { get; set; } = string.Empty;
        /// <summary>
        /// 消息内容
        /// </summary>
        public string MessageEntity { get; set; } = string.Empty;
        /// <summary>
        /// 定时发布任务CRON表达式
        /// </summary>
        public string CronExpression { get; set; } = string.Empty;
        /// <summary>
        /// 回执开关(把此置为false则<see cref="IMessageReceiptedMessage"/>对发送方无效)
        /// </summary>
        public bool DefaultReceipt { get; set; } = true;
        /// <summary>
        /// 实例化一个新的对象
        /// </summary>
        public ClientPublishMessageRequestMessage()
        {
            // Every instance gets a fresh GUID key, so two requests built this way never share a
            // key even when their content is identical.
            this.Key = Guid.NewGuid().ToString();

            // The host key comes from the local process, so a request built on the server carries
            // the server's host key, not the client's.
            this.HostKey = SysMonitor.GetHostKey();
        }
        /// <summary>
        /// 实例化一个新的对象
        /// </summary>
        /// <param name="key">唯一标识</param>
        public ClientPublishMessageRequestMessage(string key)
        {
            // The key is taken as given: null or a duplicate is not rejected here.
            this.Key = key;

            this.HostKey = SysMonitor.GetHostKey();
        }

        /// <summary>
        /// 继承实现<see cref="IMessage.GetText"/>
        /// </summary>
        /// <returns></returns>
        public string GetText() => this.MessageType;
    }
}
