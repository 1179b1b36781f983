/*
 * Configuration for reaching a message server over HTTP, adding channel, credential, endpoint and
 * callback settings to MessageClientConfig.
 */
using System;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// Each instance starts with a fresh GUID string as AccessToken, so two configs built without
    /// setting it get different tokens; ClientId and AuthorizationCode default to empty strings and
    /// ChannelName to null.
    /// </summary>
    public class MessageHttpClientConfig : MessageClientConfig, IMessageHttpClientConfig
    {
        /// <summary>
        /// 通知渠道名称
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// 客户端编号
        /// </summary>
        public string ClientId { get; set; } = "";

        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthorizationCode { get; set; } = "";

        /// <summary>
        /// 消息服务端的服务地址
        /// </summary>
        public string ServerEndpoint { get; set; } = "http://msg-server.example/message";

        /// <summary>
        /// 服务端消息主动推送时的通知地址
        /// </summary>
        public string ClientCallbackUrl { get; set; } = "http://msg-server.example/notifymessage/{messageType}";

        /// <summary>
        /// Alias for ClientCallbackUrl with no storage of its own, so setting either one changes
        /// both, {messageType} placeholder included.
        /// </summary>
        public string ClientNotifyUrl { get => ClientCallbackUrl; set => ClientCallbackUrl = value; }

        /// <summary>
        /// 与消息服务器进行数据交口时使用的通讯秘钥
        /// </summary>
        public string AccessToken { get; set; } = Guid.NewGuid().ToString();
    }
}
