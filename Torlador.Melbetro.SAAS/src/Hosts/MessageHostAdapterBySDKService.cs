/*
 * Implements the message host adapter on top of the message host SDK client. Every registration,
 * subscription and publish call goes to the SDK with this adapter's host key, and each outcome is
 * turned into an ActionExecuteResult and appended to a daily log file. The HTTP and WebSocket
 * channel configs are built on first request and then cached per instance, while no pipe channel
 * is offered. Registration methods catch SDK exceptions and report them as failed results, but the
 * unsubscribe and publish methods let them propagate. SubscribeAsync ties these together by
 * registering the handler's message type before the subscriber itself.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.WebApi;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    using Exception = System.Exception;
    internal class MessageHostAdapterBySDKService : BaseService, IMessageHostAdapterService
    {
        private readonly IMessageHostSDKClientService _msgSdkService;
        /// <summary>
        /// Endpoint placed in the WebSocket config; that config is created disabled.
        /// </summary>
        private static string webSocketUrl = "ws://message.example/Message/Ws";
        /// <summary>
        /// Sent as AuthorizationCode in both the HTTP and the WebSocket configs.
        /// </summary>
        private static string msgAuthCode = "BASIC YOUR_AUTHORIZATION_CODE";
        /// <summary>
        /// Null until the matching getter first runs; afterwards the same object is returned, so
        /// its AccessToken GUID stays fixed for the life of this adapter.
        /// </summary>
        private Entities.MessageHttpClientConfig _http_config;
        private Entities.MessageWebSocketClientConfig _ws_config;
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        private string _hostKey = "";
        /// <summary>
        /// Static, so one permit is shared by every adapter in the process, and appends to the
        /// daily file never overlap.
        /// </summary>
        private static readonly SemaphoreSlim _logLock = new SemaphoreSlim(1, 1);
        public MessageHostAdapterBySDKService(string hostKey) : base(false) { _hostKey = hostKey; _msgSdkService = GetService<IMessageHostSDKClientService>(); }
        public override IMonitorInfo GetMonitorInfo() => null;

        public IMessageHttpClientConfig GetMessageHttpClientConfig()
        {
            if (_http_config == null)
            {
                // The channel name joins the lowercased entry assembly name, the host key from
                // SysMonitor (not the constructor's _hostKey) and a suffix. For example, assembly
                // MyApp with host key h1 gives myapp_h1_http.
                var my_channelName = SysMonitor.GetEntryAssemblyName().ToLower() + "_" + SysMonitor.GetHostKey() + "_http";
                // Both URLs come from the application's inner cache channel under the
                // MessageClient keys, and FormatUrl is given the channel name under the name
                // channel.
                var server_url = WebApplication.Instance.GetCacheChannel(WebApplication.Instance.ApplicationInnerCacheChannelName).GetData<string>("MessageClient:ServerEndpoint");
                var client_callback_url = WebApplication.Instance.GetCacheChannel(WebApplication.Instance.ApplicationInnerCacheChannelName).GetData<string>("MessageClient:ClientCallbackUrl");
                _http_config = new Entities.MessageHttpClientConfig()
                {
                    ChannelName = my_channelName,
                    Enable = true,
                    AuthorizationCode = msgAuthCode,
                    AccessToken = Guid.NewGuid().ToString(),
                    ServerEndpoint = server_url.FormatUrl("channel", my_channelName),
                    ClientNotifyUrl = client_callback_url.FormatUrl("channel", my_channelName),
                };
            }
            return _http_config;
        }
        public IMessageWebSocketClientConfig GetMessageWebSocketClientConfig()
        {
            if (_ws_config == null)
            {
                // Uses the same naming as the HTTP channel but with the _for_ws suffix, e.g.
                // myapp_h1_for_ws.
                var my_channelName = SysMonitor.GetEntryAssemblyName().ToLower() + "_" + SysMonitor.GetHostKey() + "_for_ws";
                _ws_config = new Entities.MessageWebSocketClientConfig()
                {
                    ChannelName = my_channelName,
                    Enable = false,
                    AuthorizationCode = msgAuthCode,
                    ServerEndpoint = webSocketUrl
                };
            }
            return _ws_config;
        }
        public IMessagePipeClientConfig GetMessagePipeClientConfig()
        {
            // No pipe channel is provided; callers receive null.
            return null;
        }
        public async Task<ActionExecuteResult> MessageTypeRegisterAsync<TMessage>(string channelName, AuthorizationScope scope = AuthorizationScope.Public) where TMessage : SubscribeMessage
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            var msgType = typeof(TMessage);
            return await this.MessageTypeRegisterAsync(channelName, msgType, scope);
        }
        public async Task<ActionExecuteResult> MessageTypeRegisterAsync(string channelName, Type msgType, AuthorizationScope scope = AuthorizationScope.Public)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // The description comes from MyClassAttribute on the message type, falling back to a
            // fixed notice when the attribute or its text is missing, so the SDK always receives a
            // non-empty description.
            var msgSchemeJson = MessageEntity.GetMessageSchema(msgType);
            var attr = msgType.GetCustomAttribute<MyClassAttribute>();
            var desc = attr?.Description;
            if (string.IsNullOrEmpty(desc))
            {
                desc = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }
            ActionExecuteResult rs;
            try
            {
                // The type is identified by full name and GUID, with the scope sent as its enum
                // name. channelName is used only for the argument check and the log call.
                ApiRequestResult ar = await _msgSdkService.MessageTypeRegisterAsync(this._hostKey, msgType.FullName, msgType.GUID.ToString(), scope.ToString(), msgSchemeJson, desc);
                rs = new ActionExecuteResult(ar.Data, ar.Success, ar.Message);
            }
            catch (Exception ex)
            {
                // A failed SDK call becomes a failed result carrying the exception as data, so
                // callers branch on Success instead of catching.
                rs = new ActionExecuteResult(ex, false, ex.Message);
                this.LogError(ResultCode.MessageTypeRegisterFailed, ex.ToString());
            }
            // WriteLogAsync records only the message text; the channel name and success flag are
            // not written into the line.
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return rs;
        }
        public async Task<ActionExecuteResult> PublisherRegisterAsync<TMessage>(string channelName) where TMessage : IMessage
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            var type = typeof(TMessage);
            var attr = type.GetCustomAttribute<MyClassAttribute>();
            var desc = attr?.Description;
            if(string.IsNullOrEmpty(desc))
            {
                desc = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }
            ActionExecuteResult rs;
            try
            {
                ApiRequestResult ar = await _msgSdkService.PublisherRegisterAsync(this._hostKey, type.FullName, desc);
                rs = new ActionExecuteResult(ar.Data, ar.Success, ar.Message);
            }
            catch (Exception ex)
            {
                rs = new ActionExecuteResult(ex, false, ex.Message);
                this.LogError(ResultCode.PublisherRegisterFailed, ex.ToString());
            }
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return rs;
        }
        public async Task<ActionExecuteResult> PublisherRegisterAsync(string channelName, string messageType, string description)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // Unlike the generic overload, which falls back to a default description, this one
            // throws when the description is empty.
            if (string.IsNullOrEmpty(description)) throw new ArgumentNullException("description");
            ActionExecuteResult rs;
            try
            {
                ApiRequestResult ar = await _msgSdkService.PublisherRegisterAsync(this._hostKey,  messageType, description);
                rs = new ActionExecuteResult(ar.Data, ar.Success, ar.Message);
            }
            catch (Exception ex)
            {
                rs = new ActionExecuteResult(ex, false, ex.Message);
                this.LogError(ResultCode.PublisherRegisterFailed, ex.ToString());
            }
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return rs;
        }
        public async Task<ActionExecuteResult> SubscriberRegisterAsync<THandler>(string channelName) where THandler : class, IMessageHandlerService
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            var handlerType = typeof(THandler);
            return await this.SubscriberRegisterAsync(channelName, handlerType);
        }
        public async Task<ActionExecuteResult> SubscriberRegisterAsync(string channelName, Type handlerType)
        {
            // The message type is the first generic argument of the handler's direct base type.
            // For example, OrderHandler : MessageHandlerServiceBase<OrderMessage> gives
            // OrderMessage. Only the direct base is examined, not types further up the hierarchy.
            var messageType = handlerType.BaseType?.GenericTypeArguments[0];
            if(messageType == null)
            {
                throw new Exception("Message.IMessageHandlerService服务未集成基类MessageHandlerServiceBase<T>");
            }
            var attr = handlerType.GetCustomAttribute<MyClassAttribute>();
            var desc = attr?.Description;
            if (string.IsNullOrEmpty(desc))
            {
                desc = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }
            // The channel must exist in the client send-channel hub; if it does not, a failed
            // result is returned without calling the SDK or writing the log file.
            var channel = ServicesContainer.GetService<IClientMessageSendChannelHubService>().GetChannel(channelName);
            if (channel == null) { return new ActionExecuteResult(channelName, false, "Channel(" + channelName + ") Not Found"); }
            ActionExecuteResult rs;
            try
            {
                // Registers the subscriber under the channel's protocol type, together with the
                // handler and message type names.
                ApiRequestResult ar = await _msgSdkService.SubscriberRegisterAsync(this._hostKey, channelName, channel.ProtocolType, handlerType.FullName, messageType.FullName, true, desc);
                rs = new ActionExecuteResult(ar.Data, ar.Success, ar.Message);
            }
            catch (Exception ex)
            {
                rs = new ActionExecuteResult(ex, false, ex.Message);
                this.LogError(ResultCode.SubscriberRegisterFailed, ex.ToString());
            }
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return rs;
        }
        /// <summary>
        /// Registration runs in two steps: the handler's message type first, then the subscriber. A
        /// failed type registration returns that result, and the subscriber is not registered.
        /// Scope defaults to Private here, whereas the type registration overloads default to
        /// Public. The handler is instantiated only to read its type.
        /// </summary>
        public async Task<ActionExecuteResult> SubscribeAsync<THandler>(string channelName, AuthorizationScope scope = AuthorizationScope.Private) where THandler : class, IMessageHandlerService, new()
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            var handlerInstance = new THandler();

            var messageType = handlerInstance.GetType().BaseType?.GenericTypeArguments[0];
            #region 消息类型注册
            var rs_type = await this.MessageTypeRegisterAsync(channelName, messageType, scope);
            await this.WriteLogAsync(channelName, rs_type.Message, rs_type.Success);
            if (rs_type.Success == false) { return rs_type; }
            #endregion
            var rs_sub = await this.SubscriberRegisterAsync<THandler>(channelName);
            await this.WriteLogAsync(channelName, rs_sub.Message, rs_sub.Success);
            return rs_sub;
        }
        public async Task<string[]> GetMessageKeyListAsync(string channelName)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // The keys are fetched by host key alone; channelName is only checked for emptiness.
            return await this._msgSdkService.GetMessageKeyListAsync(this._hostKey);
        }
        public async Task<ActionExecuteResult> UnsubscribeAsync<TMessage>(string channelName, string description) where TMessage : SubscribeMessage
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // There is no try/catch here or in the publish methods, so an SDK exception reaches
            // the caller and the log line is written only when the call returns.
            var res = await this._msgSdkService.UnsubscribeAsync<TMessage>(this._hostKey, description);
            await this.WriteLogAsync(channelName, res.Message, res.Success);
            return new ActionExecuteResult(res.Data, res.Success, res.Message);
        }
        public async Task<ActionExecuteResult> PublishAsync<TMessage>(string channelName, TMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.OnlyOnce, bool receipt = true, string cronExpression = "", string description = "") where TMessage : SubscribeMessage
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // The SDK result is logged first, then its data, success flag and message are copied
            // into an ActionExecuteResult.
            var res = await this._msgSdkService.PublishAsync<TMessage>(this._hostKey, msg, publishPolicy, receipt, cronExpression, description);
            await this.WriteLogAsync(channelName, res.Message, res.Success);
            return new ActionExecuteResult(res.Data, res.Success, res.Message);
        }
        public async Task<ActionExecuteResult> PublishAsync(string channelName, string msgKey, string messageType, string msgBodyString, BodyFormatType formatType, MessagePublishPolicy publishPolicy = MessagePublishPolicy.OnlyOnce, bool receipt = true, string cronExpression = "", string description = "")
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            var res = await this._msgSdkService.PublishAsync(this._hostKey,msgKey, messageType, msgBodyString, formatType, publishPolicy, receipt, cronExpression, description);
            await this.WriteLogAsync(channelName, res.Message, res.Success);
            return new ActionExecuteResult(res.Data, res.Success, res.Message);
        }
        public async Task WriteLogAsync(string channelName, string msg, bool success = true)
        {
            // The relative logs folder resolves against the process's current directory;
            // CreateDirectory does nothing if the folder already exists.
            var dir = "logs";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // There is one file per local day, named logs/yyyyMMdd.txt; each line holds a local
            // timestamp, " - ", the message and CRLF.
            var path = dir + "/" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            await _logLock.WaitAsync();
            try
            {
                await File.AppendAllTextAsync(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + msg + "\r\n");
            }
            finally
            {
                // Release sits in finally, so a failed append does not leave the semaphore held
                // and block every later log write.
                _logLock.Release();
            }
        }
    }

}
