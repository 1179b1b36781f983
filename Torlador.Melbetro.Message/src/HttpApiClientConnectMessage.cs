using System;
using Torlador.Melbetro;

using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 向TaskAxle服务器提供一个API通道信息
    /// </summary>
    [MessageSchemaBound(typeof(IHttpApiClientConnectMessage))]
    [MyClass("向服务端提供一个API通道信息")]
    public sealed class HttpApiClientConnectMessage : IHttpApiClientConnectMessage
    {
        /// <summary>
        /// 客户端里的频道名称
        /// </summary>
        public string ChannelNameInClient { get; set; } = string.Empty;
        /// <summary>
        /// 通知消息URL
        /// </summary>
        public string NotifyUrl { get; set; } = string.Empty;

        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthorizationCode { get; set; } = string.Empty;

        /// <summary>
        /// 令牌
        /// </summary>
        public string AccessToken { get; set; } = string.Empty;
        /// <summary>
        /// 客户端名称
        /// </summary>
        public string ClientName { get; set; } = string.Empty;

        /// <summary>
        /// 继承实现
        /// </summary>
        public string Key { get; private set; } = string.Empty;

        /// <summary>
        /// 继承实现
        /// </summary>
        public string HostKey { get; private set; } = string.Empty;

        /// <summary>
        /// 实例化一个新对象
        /// </summary>
        public HttpApiClientConnectMessage()
        {
            // Each connect message gets its own GUID key; repeated connects from one client are
            // therefore never merged by key.
            this.Key = Guid.NewGuid().ToString();

            // The host key is read from the local process when the object is built, not from
            // NotifyUrl or ClientName.
            this.HostKey = SysMonitor.GetHostKey();
        }
        /// <summary>
        /// 继承实现
        /// </summary>
        /// <returns></returns>
        public string GetText() => this.NotifyUrl;

        /// <summary>
        /// 回执开关(把此置为false则<see cref="IMessageReceiptedMessage"/>对发送方无效)
        /// </summary>
        public bool DefaultReceipt { get; set; } = false;
    }
}
