/*
 * Gives typed async methods over a message-station SDK client that is looked up at runtime by the
 * name "Torlador.SDK.Message.Client" and called through reflection. The methods register message
 * types, publishers and subscribers, list message keys, unsubscribe and publish. Each method
 * validates its arguments and throws ArgumentNullException on a bad one. It then resolves the
 * client type with GetClientType and throws if that type is not registered. Finally it names the
 * target SDK method and awaits InvokeSDKMethodAsync, turning enum arguments into their names with
 * ToString first.
 */
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SDK;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    using Exception = System.Exception;
    /// <summary>
    /// MessageSDKClientService
    /// </summary>
    public class MessageSDKClientService : SDKBaseService, IMessageHostSDKClientService
    {

        /// <summary>
        /// 生存类型
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            // Transient: a fresh instance per resolution, and the client type is looked up again
            // on every call.
            get { return ServiceLifeScope.Transient; }
        }


        /// <summary>
        /// MessageSDKClientService
        /// </summary>
        public MessageSDKClientService()
        {

        }

        /// <summary>
        /// 声明一种MessageBody类型
        /// </summary>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <param name="msgTypeName">类型名称</param>
        /// <param name="msgSchemaKey">类型对应的Schema的Key</param>
        /// <param name="scope">范围</param>
        /// <param name="schema">数据格式定义</param>
        /// <param name="description">类型描述</param>
        /// <returns></returns>
        public async Task<ApiRequestResult> MessageTypeRegisterAsync(string hostKey, string msgTypeName, string msgSchemaKey, string scope, string schema, string description)
        {
            // An empty string is rejected the same as null, and each case is reported as
            // ArgumentNullException carrying the argument's name.
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(msgTypeName))
                throw new ArgumentNullException(nameof(msgTypeName));
            if (string.IsNullOrEmpty(msgSchemaKey))
                throw new ArgumentNullException(nameof(msgSchemaKey));
            if (string.IsNullOrEmpty(scope))
                throw new ArgumentNullException(nameof(scope));
            if (string.IsNullOrEmpty(msgSchemaKey))
                throw new ArgumentNullException(nameof(msgSchemaKey));
            if (string.IsNullOrEmpty(schema))
                throw new ArgumentNullException(nameof(schema));
            if (string.IsNullOrEmpty(description))
                throw new ArgumentNullException(nameof(description));


            // The SDK client is resolved by this fixed name, which every method in this class
            // repeats.
            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            // A null type means no client of that name is registered, so the call fails with a
            // plain Exception before any reflection is tried.
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            // The method is found by name alone, so the client must expose a single public
            // MessageTypeRegister. Its parameters must accept the six strings passed below, in
            // that order.
            var method = clientType.GetMethod("MessageTypeRegister");
            var result = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, method, hostKey, msgTypeName, msgSchemaKey, scope, schema, description);
            // If the SDK call produced no ApiRequestResult, the invocation's own Success flag and
            // Message are packed into a new one. The caller still learns whether the call went
            // through and why.
            return result.Result == null ?
                new ApiRequestResult(result.Success, result.Message) :
                result.Result;
        }

        /// <summary>
        /// 发布器注册
        /// </summary>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <param name="msgTypeFullName">消息类型全名，即通过MessageTypeRegisterAsync(string hostKey, string msgTypeName, string msgSchemaKey, string scope, string schema, string description)来注册的MessageType的FullName</param>
        /// <param name="description">描述</param>
        /// <returns></returns>
        public async Task<ApiRequestResult> PublisherRegisterAsync(string hostKey, string msgTypeFullName, string description)
        {
            // All three arguments are required and must be non-empty.
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(msgTypeFullName))
                throw new ArgumentNullException(nameof(msgTypeFullName));
            if (string.IsNullOrEmpty(description))
                throw new ArgumentNullException(nameof(description));

            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            // Here the target is given as the method name string "PublisherRegister" instead of a
            // MethodInfo.
            var result = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, "PublisherRegister", hostKey, msgTypeFullName, description);
            return result.Result == null ?
                new ApiRequestResult(result.Success, result.Message) :
                result.Result;
        }


        /// <summary>
        /// 订阅器注册
        /// </summary>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <param name="channelName">订阅频道名</param>
        /// <param name="channelProtocol">频道消息发送协议</param>
        /// <param name="handlerType">消息处理器类型名称，为激活类型的AssemblyQualifiedName</param>
        /// <param name="messageType">订阅的消息类型全称</param>
        /// <param name="enable">是否启用</param>
        /// <param name="desc">描述</param>
        /// <returns></returns>
        public async Task<ApiRequestResult> SubscriberRegisterAsync(string hostKey, string channelName, ChannelProtocolType channelProtocol, string handlerType, string messageType, bool enable, string desc)
        {
            // Only hostKey and channelName are validated. handlerType, messageType and desc are
            // forwarded as given, even when null or empty.
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));

            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            // channelProtocol reaches the SDK as its enum name text, not its numeric value, while
            // enable is passed as a bool.
            var result = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, "SubscriberRegister", 
                hostKey, channelName, channelProtocol.ToString(), handlerType, messageType, enable, desc);
            return result.Result == null ?
                new ApiRequestResult(result.Success, result.Message) :
                result.Result;
        }

        /// <summary>
        /// 获取宿主内的消息列表
        /// </summary>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <returns></returns>
        public async Task<string[]> GetMessageKeyListAsync(string hostKey)
        {
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException(nameof(hostKey));

            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            // The SDK call is expected to yield the host's message keys as a string array.
            var result = await this.InvokeSDKMethodAsync<string[]>(clientType, "GetMessageKeyList", hostKey);
            // A missing result becomes an empty array, so callers always receive an array.
            return result.Result == null ? new string[0] : result.Result;
        }



        /// <summary>
        /// 取消订阅，将订阅器移除
        /// </summary>
        /// <typeparam name="TMessage">消息类型</typeparam>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <param name="desc">订阅器处理说明</param>
        /// <returns></returns>
        public async Task<ApiRequestResult> UnsubscribeAsync<TMessage>(string hostKey, string desc) where TMessage : SubscribeMessage
        {
            // Here the argument names are written as literals, and desc must be non-empty.
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException("hostKey");
            if (string.IsNullOrEmpty(desc))
                throw new ArgumentNullException("desc");

            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            // Unsubscribe is a generic method on the client and is closed over TMessage, so the
            // SDK receives the message type as a type argument rather than a string. If the client
            // has no public Unsubscribe, GetMethod returns null and this line throws
            // NullReferenceException.
            MethodInfo publishGeneric = clientType.GetMethod("Unsubscribe").MakeGenericMethod(typeof(TMessage));

            var result = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, publishGeneric, hostKey, desc);
            return result.Result == null ?
                new ApiRequestResult(result.Success, result.Message) :
                result.Result;
        }


        /// <summary>
        /// 发布一个消息，消息由TMessage指定类型
        /// </summary>
        /// <typeparam name="TMessage">消息类型</typeparam>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <param name="msg">消息对象</param>
        /// <param name="publishPolicy">消息发送策略</param>
        /// <param name="receipt">是否回执</param>
        /// <param name="cronExpression">消息定时发送时设置的定时按Cron表达式执行</param>
        /// <param name="description">描述</param>
        /// <returns></returns>
        public async Task<ApiRequestResult> PublishAsync<TMessage>(string hostKey, TMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt =true,
            string cronExpression = "", string description = null) where TMessage : SubscribeMessage
        {
            // msg is checked first because its Key, type name, body and text are all read below.
            if (msg == null)
                throw new ArgumentNullException("msg");
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException("hostKey");

            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            // Both PublishAsync overloads call this same Publish method; this overload derives the
            // strings from msg.
            var method = clientType.GetMethod("Publish");

            // Generic messages are always serialized as Json, and the format's name is sent
            // alongside the body.
            BodyFormatType formatType= BodyFormatType.Json;
           
            // The type name comes from msg.GetType(), so a subclass of TMessage is published under
            // its runtime name. description falls back to msg.GetText() only when it is null, so
            // an empty string is kept as is. Example: PublishAsync(key, m) with the defaults sends
            // policy "All", receipt true and cron "".
            var result = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, method, 
                hostKey, msg.Key, msg.GetType().FullName, MessageEntity.GetMessageBodyString(msg, formatType), formatType.ToString(), publishPolicy.ToString(), receipt, cronExpression, description ?? msg.GetText());
            return result.Result == null ? 
                new ApiRequestResult(result.Success, result.Message) : 
                result.Result;
        }


        /// <summary>
        /// 发布一个消息
        /// </summary>
        /// <param name="hostKey">消息站宿主Key</param>
        /// <param name="msgKey">消息唯一标制</param>
        /// <param name="messageType">消息类型完全名称</param>
        /// <param name="msgBodyString">消息体（序列化字符）</param>
        /// <param name="formatType">消息内容格式化方式</param>
        /// <param name="publishPolicy">消息发送策略</param>
        /// <param name="receipt">是否回执</param>
        /// <param name="cronExpression">消息定时发送时设置的定时按Cron表达式执行</param>
        /// <param name="description">描述</param>
        /// <returns></returns>
        public async Task<ApiRequestResult> PublishAsync(string hostKey, string msgKey, string messageType, string msgBodyString, BodyFormatType formatType, MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt = true,
            string cronExpression = "", string description = "")
        {
            // hostKey must be non-empty, but msgKey, messageType and msgBodyString are only
            // checked for null, so empty strings pass through. formatType is not compared against
            // how msgBodyString was serialized.
            if (string.IsNullOrEmpty(hostKey))
                throw new ArgumentNullException("hostKey");
            if (msgKey == null)
                throw new ArgumentNullException(nameof(msgKey));
            if (messageType == null)
                throw new ArgumentNullException(nameof(messageType));
            if (msgBodyString == null)
                throw new ArgumentNullException(nameof(msgBodyString));

            string clientName = "Torlador.SDK.Message.Client";
            Type clientType = this.GetClientType(clientName);
            if (clientType == null)
                throw new Exception($"客户端类型{clientName}未注册");

            var method = clientType.GetMethod("Publish");
            // The arguments are in the same order as in the generic overload. description defaults
            // to "" here and has no fallback.
            var result = await this.InvokeSDKMethodAsync<ApiRequestResult>(clientType, method,
                hostKey, msgKey, messageType, msgBodyString, formatType.ToString(), publishPolicy.ToString(), receipt, cronExpression, description);
            return result.Result == null ?
                new ApiRequestResult(result.Success, result.Message) :
                result.Result;
        }
    }
}
