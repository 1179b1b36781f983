/*
 * Base settings shared by message client configurations: a channel name, an enable switch that
 * defaults to on, and an authorization code that defaults to empty.
 */
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Entities
{
    public abstract class MessageClientConfig : IMessageClientConfig
    {
        /// <summary>
        ///  通道名称
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// 启用
        /// </summary>
        public bool Enable { get; set; } = true;

        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthorizationCode { get; set; } = "";
    }
}
