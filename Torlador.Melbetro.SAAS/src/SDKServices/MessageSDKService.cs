/*
 * Wraps a messaging SDK client reached by reflection under the name "Torlador.SDK.Message.Client".
 * It covers message-type, publisher and subscriber registration, key listing, unsubscribing and
 * publishing. Each method checks its arguments first, then resolves the client type, then calls
 * the SDK method either by name or through a MethodInfo looked up by name. Methods returning
 * ApiRequestResult do not pass a null SDK result back; they build a new ApiRequestResult from the
 * call's own Success and Message. Enum arguments cross the boundary as their names, and typed
 * messages are turned into strings before publishing.
 */
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SDK;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    /// 消息服务
    /// </summary>
    public class MessageSDKService : SDKBaseService, IMessageSDKService
    {
        /// <summary>
        /// Declared a singleton. The class holds no fields, so calls share no state.
        /// </summary>
        public override Core.ServiceLifeScope LifeScope => Core.ServiceLifeScope.Singleton;


        /// <summary>
        /// Registers a message type for a host; all six strings must be non-empty.
        /// </summary>
        public async Task<ApiRequestResult> MessageTypeRegisterAsync(string hostKey, string msgTypeName, string msgTypeGuid, string scope, string schema, string description)
        {
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(msgTypeName)) throw new ArgumentNullException(nameof(msgTypeName));
            if (string.IsNullOrEmpty(msgTypeGuid)) throw new ArgumentNullException(nameof(msgTypeGuid));
            if (string.IsNullOrEmpty(scope)) throw new ArgumentNullException(nameof(scope));
            if (string.IsNullOrEmpty(msgTypeGuid)) throw new ArgumentNullException(nameof(msgTypeGuid));
            if (string.IsNullOrEmpty(schema)) throw new ArgumentNullException(nameof(schema));
            if (string.IsNullOrEmpty(description)) throw new ArgumentNullException(nameof(description));


            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            // The MethodInfo is looked up by name alone and passed to the invoke, instead of
            // passing the name string.
            var methodInfo = clientType.GetMethod("MessageTypeRegister");
            var ret = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, methodInfo, new object[] { hostKey, msgTypeName, msgTypeGuid, scope, schema, description });
            // A null SDK result is replaced by a new ApiRequestResult that carries the call's
            // Success and Message with no data. Callers can therefore always read Success.
            return ret.Result == null ? new ApiRequestResult(ret.Success, ret.Message, null) : ret.Result;

        }


        public async Task<ApiRequestResult> PublisherRegisterAsync(string hostKey, string msgTypeFullName, string description)
        {

            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(msgTypeFullName)) throw new ArgumentNullException(nameof(msgTypeFullName));
            if (string.IsNullOrEmpty(description)) throw new ArgumentNullException(nameof(description));


            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            var ret = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, "PublisherRegister", new object[] { hostKey, msgTypeFullName, description });
            return ret.Result == null ? new ApiRequestResult(ret.Success, ret.Message, null) : ret.Result;
        }


        /// <summary>
        /// Only hostKey and channelName are required. handlerType, messageType and desc pass
        /// through unchecked.
        /// </summary>
        public async Task<ApiRequestResult> SubscriberRegisterAsync(string hostKey, string channelName, ChannelProtocolType channelProtocol, string handlerType, string messageType, bool enable, string desc)
        {
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException(nameof(channelName));

            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            // The argument order follows the SDK signature. channelProtocol becomes its enum name
            // via ToString, and enable stays a boxed bool.
            var ret = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, "SubscriberRegister", new object[] { hostKey, channelName, channelProtocol.ToString(), handlerType, messageType, enable, desc });
            return ret.Result == null ? new ApiRequestResult(ret.Success, ret.Message, null) : ret.Result;
        }

        public async Task<string[]> GetMessageKeyListAsync(string hostKey)
        {
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));


            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            var ret = await this.InvokeSDKMethodAsync<string[]>(clientType, "GetMessageKeyList", new object[] { hostKey });
            // A null result becomes an empty array, so a failed call and a host with no keys look
            // the same to the caller.
            return ret.Result == null ? Array.Empty<string>() : ret.Result;
        }

        /// <summary>
        /// Unsubscribes a host from the message type given by the type argument; the description is
        /// required.
        /// </summary>
        public async Task<ApiRequestResult> UnsubscribeAsync<TMessage>(string hostKey, string desc) where TMessage : MessageBase

        {
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(desc)) throw new ArgumentNullException(nameof(desc));

            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            var methodInfo = clientType.GetMethod("Unsubscribe");
            // The SDK's Unsubscribe is generic. MakeGenericMethod closes it over TMessage, so the
            // message type is identified by the caller's type argument rather than by a string.
            var ret = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, methodInfo.MakeGenericMethod(typeof(TMessage)), new object[] { hostKey, desc });
            return ret.Result == null ? new ApiRequestResult(ret.Success, ret.Message, null) : ret.Result;
        }


        /// <summary>
        /// 通过类型发布消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="msg"></param>
        /// <param name="hostKey"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="receipt"></param>
        /// <param name="cronExpression"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public async Task<ApiRequestResult> PublishAsync<TMessage>(string hostKey, TMessage msg
            , MessagePublishPolicy publishPolicy = MessagePublishPolicy.Fasttest
            , bool receipt = true, string cronExpression = "", string description = null)
            where TMessage : MessageBase
        {
            // Typed publish: only msg and hostKey are checked. The message is then flattened into
            // the same arguments the string overload takes.
            if (msg == null) throw new ArgumentNullException(nameof(msg));
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));

            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            var methodInfo = clientType.GetMethod("Publish");
            // The body format is fixed to Json here, while the string overload lets the caller
            // choose it.
            var bodyFormatType = BodyFormatType.Json;

            // The type name comes from msg.GetType(), the runtime type. A derived message passed
            // as its base type therefore still reports the derived full name. The body string
            // comes from MessageEntity.GetMessageBodyString in Json. A null description falls back
            // to msg.GetText(), while an empty one is sent as is.
            var ret = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, methodInfo, new object[] { hostKey, msg.Key, msg.GetType().FullName, MessageEntity.GetMessageBodyString(msg, bodyFormatType), bodyFormatType.ToString(), publishPolicy.ToString(), receipt, cronExpression, description ?? msg.GetText() });
            return ret.Result == null ? new ApiRequestResult(ret.Success, ret.Message, null) : ret.Result;
        }

        /// <summary>
        /// Untyped publish for callers that already hold the key, the type name and the body
        /// string. description defaults to empty rather than null, so there is no text fallback.
        /// </summary>
        public async Task<ApiRequestResult> PublishAsync(string hostKey
            , string msgKey, string messageType, string msgBodyString, BodyFormatType formatType
            , MessagePublishPolicy publishPolicy = MessagePublishPolicy.Fasttest
            , bool receipt = true, string cronExpression = "", string description = "")
        {
            // hostKey must be non-empty, but msgKey, messageType and msgBodyString only need to be
            // non-null, so empty strings get through.
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));
            if (msgKey == null) throw new ArgumentNullException(nameof(msgKey));
            if (messageType == null) throw new ArgumentNullException(nameof(messageType));
            if (msgBodyString == null) throw new ArgumentNullException(nameof(msgBodyString));

            var clientTypeStr = "Torlador.SDK.Message.Client";
            var clientType = GetClientType(clientTypeStr);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeStr + "未注册");
            }
            var methodInfo = clientType.GetMethod("Publish");
            // formatType and publishPolicy are sent as their enum names, the same as in the typed
            // overload.
            var ret = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, methodInfo, new object[] { hostKey, msgKey, messageType, msgBodyString, formatType.ToString(), publishPolicy.ToString(), receipt, cronExpression, description });
            return ret.Result == null ? new ApiRequestResult(ret.Success, ret.Message, null) : ret.Result;
        }

    }

}
