/*
 * Message entity typed to a body of type T, exposing a parameterless GetBody that deserializes to
 * T.
 */
namespace Torlador.Melbetro.Message
{
    public class MessageEntity<T> : MessageEntity where T : IMessage
    {
        public MessageEntity()
        { }

        public MessageEntity(T body, MessageFromHostType from, BodyFormatType bodyFormat = BodyFormatType.Json) : base(body, from, bodyFormat)
        {
        }

        public T GetBody()
        {
            return base.GetBody<T>();
        }
    }
}
