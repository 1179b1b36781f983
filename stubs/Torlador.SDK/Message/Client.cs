// Stands in for the SDK's message client (023 MessageSDKClientService calls it by name): the registrations of message
// types, publishers and subscribers, unsubscribing, publishing and the host's scheduled message keys on the platform.
using System.Threading.Tasks;
using Torlador.Melbetro.Client;

namespace Torlador.SDK.Message
{
    public class Client : BaseClient
    {
        public Task<ApiRequestResult> MessageTypeRegister(string hostKey, string msgTypeName, string msgSchemaKey, string scope, string schema, string description)
            => CallAsync<ApiRequestResult>("message/register", new { kind = "type", hostKey, messageType = msgTypeName, msgSchemaKey, scope, schema, description });
        public Task<ApiRequestResult> PublisherRegister(string hostKey, string msgTypeFullName, string description)
            => CallAsync<ApiRequestResult>("message/register", new { kind = "publisher", hostKey, messageType = msgTypeFullName, description });
        public Task<ApiRequestResult> SubscriberRegister(string hostKey, string channelName, string channelProtocol, string handlerType, string messageType, bool enable, string description)
            => CallAsync<ApiRequestResult>("message/register", new { kind = "subscriber", hostKey, channelName, channelProtocol, handlerType, messageType, enable, description });
        public Task<ApiRequestResult> Unsubscribe<TMessage>(string hostKey, string description)
            => CallAsync<ApiRequestResult>("message/register", new { kind = "unsubscribe", hostKey, messageType = typeof(TMessage).FullName, description });
        public Task<ApiRequestResult> Publish(string hostKey, string msgKey, string messageType, string body, string formatType, string publishPolicy, bool receipt, string cronExpression, string description)
            => CallAsync<ApiRequestResult>("message/register", new { kind = "publish", hostKey, msgKey, messageType, body, formatType, publishPolicy, receipt, cronExpression, description });
        public Task<string[]> GetMessageKeyList(string hostKey) => CallAsync<string[]>("message/keys", new { hostKey });
    }
}
