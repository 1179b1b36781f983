using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// Settings for the WebSocket client that connects to the message server.
    /// </summary>
    public class MessageWebSocketClientConfig : MessageClientConfig, IMessageWebSocketClientConfig
    {
        /// <summary>
        /// 定时发送一次心跳包(毫秒 0禁用)
        /// 默认300000 约5分钟
        /// </summary>
        public int IntervalForHearting { get; set; } = 300000;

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
        public string ServerEndpoint { get; set; } = "ws://msg-server.example/";
    }
}
