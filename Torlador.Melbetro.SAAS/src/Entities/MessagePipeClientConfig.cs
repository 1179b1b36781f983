/*
 * Message client settings for a pipe connection, adding a server endpoint address and a port, both
 * with defaults when left unset.
 */
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Entities
{
    public class MessagePipeClientConfig : MessageClientConfig, IMessagePipeClientConfig
    {
        /// <summary>
        /// ServerEndpointAddress
        /// </summary>
        public string ServerEndpointAddress { get; set; } = "127.0.0.1";

        /// <summary>
        /// ServerEndpointPort
        /// </summary>
        public int ServerEndpointPort { get; set; } = 80;

    }
}
