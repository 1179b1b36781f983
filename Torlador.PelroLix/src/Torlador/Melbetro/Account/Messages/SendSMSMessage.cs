/*
 * Defines a JSON message type whose constructor hands its key to MessageJsonBase.
 */
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Account.Messages
{
    [TargetMessageType("")]
    public class SendSMSMessage : MessageJsonBase
    {
        public SendSMSMessage(string key) : base(key)
        {
        }
    }
}
