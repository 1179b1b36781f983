/*
 * Adapts the message-host operations (registering message types, publishers and subscribers,
 * subscribing, listing keys, unsubscribing and publishing) to calls on an IMessageSDKService that
 * is resolved once in the constructor. Each SDK call carries the host key given at construction.
 * The registration methods wrap the SDK's ApiRequestResult into an ActionExecuteResult and turn
 * any thrown exception into a failed result that is logged under a ResultCode; the unsubscribe and
 * publish methods let SDK exceptions reach the caller. Most operations then append their result
 * message to a daily text file through WriteLogAsync, whose static semaphore lets only one write
 * run at a time across instances. Subscribe chains two steps: it registers the handler's message
 * type, and it registers the subscriber only if that succeeds.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SAAS.HttpSDK;
using Torlador.Melbetro.Containers;
using System.IO;
using System.Threading;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 通过远程SDK操作消息服务
    /// </summary>
    internal class MessageHostAdapterBySDKService: BaseService, IMessageHostAdapterService
    {
        /// <summary>
        /// 消息SDK服务
        /// </summary>
        private readonly IMessageSDKService _msgSdkService;
        /// <summary>
        /// 生命周期，单例、瞬态、局部
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Singleton; } }
        /// <summary>
        /// 消息中间件唯一标识
        /// </summary>
        private string _hostKey = "";
        /// <summary>
        /// 日志文件写入锁
        /// </summary>
        private static readonly SemaphoreSlim _logLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 构造方法
        /// </summary>
        public MessageHostAdapterBySDKService(string hostKey):base(false)
        {
            // The host key is stored as given and is sent as the first argument of every SDK call
            // below.
            _hostKey = hostKey;
            // The SDK service is resolved once and held for the lifetime of this singleton, so
            // every method shares the same instance.
            _msgSdkService = GetService<IMessageSDKService>();
        }

        /// <summary>
        /// Generic front for the Type-based overload. TMessage is constrained to MessageBase, so
        /// only message classes reach the schema step.
        /// </summary>
        public async Task<ActionExecuteResult> MessageTypeRegister<TMessage>(string channelName, AuthorizationScope scope = AuthorizationScope.Private) where TMessage : MessageBase
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");

            Type _type = typeof(TMessage);
            return await MessageTypeRegister(channelName, _type, scope);
        }

        /// <summary>
        /// Sends msgType's full name, GUID, scope name, schema and description to the remote host
        /// in one SDK call. channelName is checked but is not sent to the SDK.
        /// </summary>
        public async Task<ActionExecuteResult> MessageTypeRegister(string channelName, Type msgType, AuthorizationScope scope = AuthorizationScope.Private)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");

            string _schema = MessageEntity.GetMessageSchema(msgType);
            // The null-conditional makes a type without MyClassAttribute yield null here, which
            // the next check replaces.
            string _desc = msgType.GetCustomAttribute<MyClassAttribute>()?.Description;
            if (string.IsNullOrEmpty(_desc))
            {
                // Fallback text that names the attribute type, so the host always receives a
                // non-empty description. PublisherRegister and SubscriberRegister use the same
                // fallback.
                _desc = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }
            ActionExecuteResult _rs;
            try
            {
                // scope.ToString() sends the enum member's name, so AuthorizationScope.Private is
                // sent as "Private".
                Client.ApiRequestResult _rsTmp = await _msgSdkService.MessageTypeRegisterAsync(_hostKey, msgType.FullName, msgType.GUID.ToString(), scope.ToString(), _schema, _desc);
                _rs = new ActionExecuteResult(_rsTmp.Data, _rsTmp.Success, _rsTmp.Message);
            }
            catch (Exception ex)
            {
                // The exception itself becomes the result's Data and its message becomes the
                // result's Message. Callers therefore see a failed result with Success false
                // instead of an exception, and the full ex.ToString() goes to the error log under
                // MessageTypeRegisterFailed.
                _rs = new ActionExecuteResult(ex, false, ex.Message);
                LogError<ResultCode>(ResultCode.MessageTypeRegisterFailed, ex.ToString());
            }
            // Runs after the try block for both outcomes. An exception raised while writing the
            // log still propagates, even though the SDK call has already finished.
            await WriteLogAsync(channelName, _rs.Message, _rs.Success);
            return _rs;
        }
        /// <summary>
        /// 注册消息发布者
        /// </summary>
        /// <typeparam name="TMessage">消息数据类型</typeparam>
        /// <param name="channelName">渠道名</param>
        /// <returns>注册结果</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<ActionExecuteResult> PublisherRegister<TMessage>(string channelName) where TMessage : IMessage
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");

            // Unlike MessageTypeRegister, no schema or GUID is sent, only the type's full name and
            // a description. The constraint is IMessage rather than MessageBase.
            Type _type = typeof(TMessage);
            string _desc = _type.GetCustomAttribute<MyClassAttribute>()?.Description;
            if (string.IsNullOrEmpty(_desc))
            {
                _desc = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }
            ActionExecuteResult _rs;
            try
            {
                Client.ApiRequestResult _rsTmp = await _msgSdkService.PublisherRegisterAsync(_hostKey, _type.FullName, _desc);
                _rs = new ActionExecuteResult(_rsTmp.Data, _rsTmp.Success, _rsTmp.Message);
            }
            catch (Exception ex)
            {
                _rs = new ActionExecuteResult(ex, false, ex.Message);
                LogError<ResultCode>(ResultCode.PublisherRegisterFailed, ex.ToString());
            }
            await WriteLogAsync(channelName, _rs.Message, _rs.Success);
            return _rs;
        }

        /// <summary>
        /// The caller supplies the type name and the description as plain strings, so there is no
        /// attribute lookup and no fallback text.
        /// </summary>
        public async Task<ActionExecuteResult> PublisherRegister(string channelName, string messageType, string description)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // description is required here because no default text replaces an empty value.
            // messageType is passed on unchecked.
            if (string.IsNullOrEmpty(description)) throw new ArgumentNullException("description");

            ActionExecuteResult _rs;
            try
            {
                Client.ApiRequestResult _rsTmp = await _msgSdkService.PublisherRegisterAsync(_hostKey, messageType, description);
                _rs = new ActionExecuteResult(_rsTmp.Data, _rsTmp.Success, _rsTmp.Message);
            }
            catch (Exception ex)
            {
                _rs = new ActionExecuteResult(ex, false, ex.Message);
                LogError<ResultCode>(ResultCode.PublisherRegisterFailed, ex.ToString());
            }
            await WriteLogAsync(channelName, _rs.Message, _rs.Success);
            return _rs;
        }

        /// <summary>
        /// 注册消息订阅者
        /// </summary>
        /// <typeparam name="THandler">订阅者消息处理类</typeparam>
        /// <param name="channelName">渠道名</param>
        /// <returns>注册结果</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="IMessageHandlerService"></exception>
        public async Task<ActionExecuteResult> SubscriberRegister<THandler>(string channelName) where THandler : class, IMessageHandlerService
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // The generic form only adds the channel-name check before delegating to the Type
            // overload.
            return await SubscriberRegister(channelName, typeof(THandler));
        }

        public async Task<ActionExecuteResult> SubscriberRegister(string channelName, Type handlerType)
        {
            // The message type is the first generic argument of the handler's immediate base
            // class. For a handler deriving from MessageHandlerServiceBase<OrderMsg>, this yields
            // OrderMsg. Only the direct base is examined.
            Type _msgtype = handlerType.BaseType?.GenericTypeArguments[0];
            // Null here means handlerType has no base type at all, because the null-conditional
            // stops before the indexer.
            if (_msgtype == null)
            {
                throw new Exception("Message.IMessageHandlerService服务未集成基类MessageHandlerServiceBase<T>");
            }
            string _desc = handlerType.GetCustomAttribute<MyClassAttribute>()?.Description;
            if (string.IsNullOrEmpty(_desc))
            {
                _desc = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }
            // The channel hub is resolved from ServicesContainer on every call rather than being
            // held in a field.
            var channelHost = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
            // The channel must already exist locally, because its ProtocolType is sent with the
            // registration.
            var channel = channelHost.GetChannel(channelName);
            if (channel == null)
            {
                // This early return neither calls the SDK nor writes the log file. The result's
                // Data holds the channel name.
                return new ActionExecuteResult(channelName, false, "Channel(" + channelName + ") Not Found");
            }

            ActionExecuteResult _rs;
            try
            {
                // Sends the host key, channel name, protocol type, handler full name, message full
                // name, a fixed true flag and the description.
                Client.ApiRequestResult _rsTmp = await _msgSdkService.SubscriberRegisterAsync(_hostKey, channelName, channel.ProtocolType, handlerType.FullName, _msgtype.FullName, true, _desc);
                _rs = new ActionExecuteResult(_rsTmp.Data, _rsTmp.Success, _rsTmp.Message);
            }
            catch (Exception ex)
            {
                _rs = new ActionExecuteResult(ex, false, ex.Message);
                LogError<ResultCode>(ResultCode.SubscriberRegisterFailed, ex.ToString());
            }
            await WriteLogAsync(channelName, _rs.Message, _rs.Success);
            return _rs;
        }
        /// <summary>
        /// 订阅
        /// </summary>
        /// <typeparam name="THandler">订阅者消息处理类</typeparam>
        /// <param name="channelName">渠道名</param>
        /// <param name="scope">订阅授权范围</param>
        /// <returns>订阅结果</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<ActionExecuteResult> Subscribe<THandler>(string channelName, AuthorizationScope scope = AuthorizationScope.Private) where THandler : class, IMessageHandlerService, new()
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");

            // A throwaway THandler instance is created through the new() constraint only to read
            // its type. The message type is then taken from the base class in the same way as in
            // SubscriberRegister.
            Type _type = (new THandler()).GetType().BaseType?.GenericTypeArguments[0];
            //先注册消息类型，防重
            ActionExecuteResult _rs_type = await MessageTypeRegister(channelName, _type, scope);
            //写日志
            await WriteLogAsync(channelName, _rs_type.Message, _rs_type.Success);
            // A failed type registration ends the call here, so the subscriber is never registered
            // against a type the host rejected.
            if (!_rs_type.Success)
            {
                return _rs_type;
            }

            //注册消息处理类
            ActionExecuteResult _rs_sub = await SubscriberRegister<THandler>(channelName);
            //写日志
            await WriteLogAsync(channelName, _rs_sub.Message, _rs_sub.Success);

            // On success, the type-registration result is discarded and only the subscriber result
            // reaches the caller.
            return _rs_sub;
        }
        /// <summary>
        /// 获取某个消息对象的key列表
        /// </summary>
        /// <param name="channelName">渠道名</param>
        /// <returns>渠道下的消息对象key值列表</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<string[]> GetMessageKeyList(string channelName)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // Keys are fetched for the whole host key, and channelName is only validated. The
            // array is returned unchanged and nothing is logged.
            var arr = await _msgSdkService.GetMessageKeyListAsync(_hostKey);
            return arr;
        }

        /// <summary>
        /// 取消订阅消息
        /// </summary>
        /// <typeparam name="TMessage">消息数据类型</typeparam>
        /// <param name="channelName">渠道名</param>
        /// <param name="description">取消订阅原因</param>
        /// <returns>取消订阅执行结果</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<ActionExecuteResult> Unsubscribe<TMessage>(string channelName, string description) where TMessage : MessageBase
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // There is no try/catch here, so SDK exceptions propagate to the caller. description
            // is passed on unchecked.
            var rs = await _msgSdkService.UnsubscribeAsync<TMessage>(_hostKey, description);
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return new ActionExecuteResult(rs.Data, rs.Success, rs.Message);

        }

        /// <summary>
        /// 消息推送
        /// </summary>
        /// <typeparam name="TMessage">消息数据类型</typeparam>
        /// <param name="channelName">渠道名</param>
        /// <param name="msg">该类派生自Message.MessageBase</param>
        /// <param name="publishPolicy">推送策略</param>
        /// <param name="receipt">是否发送回执</param>
        /// <param name="cronExpression">循环发送延时时间的策略参数，cron表达式</param>
        /// <param name="description">描述</param>
        /// <returns>消息发起者请求执行结果</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<ActionExecuteResult> Publish<TMessage>(string channelName, TMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Durable, bool receipt = true, string cronExpression = "", string description = "") where TMessage : MessageBase
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // msg is handed to the SDK as is. The defaults mean a durable publish with a receipt,
            // no cron schedule and no description.
            var rs = await _msgSdkService.PublishAsync(_hostKey, msg, publishPolicy, receipt, cronExpression, description);
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return new ActionExecuteResult(rs.Data, rs.Success, rs.Message);
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="channelName">渠道名</param>
        /// <param name="msgKey">消息唯一标识</param>
        /// <param name="messageType">Message.MessageBase子类类名+fullname，关联消息处理程序</param>
        /// <param name="msgBodyString">消息数据</param>
        /// <param name="formatType">消息数据格式化方式，json、xml等</param>
        /// <param name="publishPolicy">消息发布策略</param>
        /// <param name="receipt">是否发送回执</param>
        /// <param name="cronExpression">循环发送延时时间的策略参数，cron表达式</param>
        /// <param name="description">描述</param>
        /// <returns>消息发起者请求执行结果</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<ActionExecuteResult> Publish(string channelName, string msgKey, string messageType, string msgBodyString, BodyFormatType formatType, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Durable, bool receipt = true, string cronExpression = "", string description = "")
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            // The caller supplies the key, the type name, an already serialised body and its
            // format, so no message object is involved.
            var rs = await _msgSdkService.PublishAsync(_hostKey, msgKey, messageType, msgBodyString, formatType, publishPolicy, receipt, cronExpression, description);
            await WriteLogAsync(channelName, rs.Message, rs.Success);
            return new ActionExecuteResult(rs.Data, rs.Success, rs.Message);
        }
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="channelName">通讯管道名</param>
        /// <param name="msg">日志信息</param>
        /// <param name="success">执行结果</param>
        /// <returns></returns>
        public async Task WriteLogAsync(string channelName, string msg, bool success = true)
        {
            // The relative "logs" path resolves against the process's current working directory.
            var fullPath = "logs";
            if (!Directory.Exists(fullPath))
            {
                // If another writer creates the directory between the check and this call,
                // CreateDirectory still succeeds, because it does nothing for an existing
                // directory.
                Directory.CreateDirectory(fullPath);
            }
            // Produces one file per local calendar day, named with the year, month and day digits
            // and ending in .txt.
            fullPath = $"{fullPath}/{DateTime.Now.ToString("yyyyMMdd")}.txt";
            // The semaphore is static with a count of 1, so only one append to the file runs at a
            // time across all instances in the process.
            await _logLock.WaitAsync();
            try
            {
                // Each entry holds a second-resolution local timestamp, " - ", the message text
                // and CRLF.
                await File.AppendAllTextAsync(fullPath, $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")} - {msg}\r\n");
            }
            finally
            {
                // Releasing in finally keeps a failed append from leaving the semaphore held,
                // which would block every later writer.
                _logLock.Release();
            }
        }
    }
}
