/*
 * Gives the client application one entry point to the SAAS message host. Token and channel checks,
 * subscriptions, publisher registration and message submission all go to the HostedApp singleton,
 * and the channel configs come from whichever IMessageHostAdapterService the container holds.
 * Registrations and submissions are written to the service log with their keys and outcomes. A
 * publisher whose message type is known only by name is registered by looking the type up in
 * loaded assemblies and invoking the generic path through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Handlers;

namespace Torlador.Melbetro.SAAS.Hosts
{
    using Exception = System.Exception;
    /// <summary>
    /// 消息客户端的SAAS主机功能
    /// </summary>
    public class MessageClientHostService : BaseService, IMessageClientHostService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        public MessageClientHostService() : base(false)
        {
        }
        public override IMonitorInfo GetMonitorInfo() => null;

        /// <summary>
        /// The channel settings are the message host adapter's (the one HostedApp started with).
        /// </summary>
        public IMessageHttpClientConfig GetMessageHttpClientConfig() => GetService<IMessageHostAdapterService>()?.GetMessageHttpClientConfig();
        public IMessageWebSocketClientConfig GetMessageWebSocketClientConfig() => GetService<IMessageHostAdapterService>()?.GetMessageWebSocketClientConfig();
        public IMessagePipeClientConfig GetMessagePipeClientConfig() => GetService<IMessageHostAdapterService>()?.GetMessagePipeClientConfig();

        /// <summary>
        /// 验证AccessToken是否有效
        /// </summary>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        public virtual bool CheckMessageHostAccessToken(string accessToken)
        {
            // Null or empty input is rejected here, so HostedApp is never asked about a missing
            // token.
            if (string.IsNullOrEmpty(accessToken)) return false;
            return HostedApp.Instance.CheckMessageHostAccessToken(accessToken);
        }

        /// <summary>
        /// 检查请求的消息通道是否有效合法
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public virtual bool CheckMessageChannel(string channel)
        {
            if (string.IsNullOrEmpty(channel)) return false;
            return HostedApp.Instance.CheckMessageChannel(channel);
        }


        /// <summary>
        /// 指定订阅者（服务处理器）订阅
        /// </summary>
        public async Task SubscribeAsync<THandler>() where THandler : class, IMessageHandlerService, new()
        {
            // HostedApp returns the key under which the subscription was registered; that key is
            // logged together with the handler's full type name.
            var key = await HostedApp.Instance.SubscribeAsync<THandler>();
            this.LogInfo(ResultCode.SubscriberRegister, key, typeof(THandler).FullName);
        }

        public Task Subscribe<THandler>() where THandler : class, IMessageHandlerService, new() => SubscribeAsync<THandler>();

        /// <summary>
        /// 指定发布者信息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <returns></returns>
        public async Task PublisherRegisterAsync<TMessage>() where TMessage : PublishMessage
        {
            await PublisherRegisterInnerAsync<TMessage>();
        }

        /// <summary>
        /// Both public generic forms lead to the same private method; this one accepts any
        /// IMessage, while the async one accepts only PublishMessage types.
        /// </summary>
        public Task PublisherRegister<TMessage>() where TMessage : IMessage => PublisherRegisterInnerAsync<TMessage>();

        /// <summary>
        /// 指定发布者信息: the type named (017 HostedApp registers a publisher by its message type)
        /// </summary>
        public Task PublisherRegister(string messageType, string description = null)
        {
            // Searches every loaded assembly for a type with this full name. Assembly.GetType
            // returns null where the type is absent, and First throws InvalidOperationException if
            // no assembly has it, so the type's assembly must already be loaded.
            var msgType = AppDomain.CurrentDomain.GetAssemblies().Select(item => item.GetType(messageType)).First(item => item != null);
            // Closes the private generic method over the found type and invokes it.
            // MakeGenericMethod throws ArgumentException if the type does not implement IMessage,
            // and the object returned is the Task from that async method.
            return (Task)GetType().GetMethod(nameof(PublisherRegisterInnerAsync), BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(msgType).Invoke(this, null);
        }

        /// <summary>
        /// 指定发布者信息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <returns></returns>
        private async Task PublisherRegisterInnerAsync<TMessage>() where TMessage : IMessage
        {
            var msgType = typeof(TMessage);
            var scheme = MessageEntity.GetMessageSchemaBound(msgType);
            // A type without a bound schema is refused before HostedApp is contacted, so nothing
            // is registered for it.
            if (scheme == null)
            {
                throw new Exception("未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。");
            }
            var key = await HostedApp.Instance.PublisherRegisterAsync<TMessage>();
            this.LogInfo(ResultCode.PusblisherRregister, key, msgType.FullName, scheme.Description);
        }


        /// <summary>
        /// 消息托管的初始化
        /// </summary>
        /// <returns></returns>
        public virtual async Task InitialMessageHost()
        {
            // Sets this client up both as a subscriber through JobActionMessageHandler and as a
            // publisher of JobActionMessage, with the subscription done first.
            await this.SubscribeAsync<Job.Handlers.JobActionMessageHandler>();
            await this.PublisherRegisterInnerAsync<Job.Messages.JobActionMessage>();
        }


        /// <summary> 
        /// 提交待发布的消息
        /// </summary>
        /// <param name="msg">要发布的消息对象</param>
        /// <param name="publishPolicy">消息分发策略</param>
        /// <param name="receipt">默认true,是否需要回执</param>
        /// <param name="cronExpression">用于指示在将来的某个时间发布这个消息</param>
        /// <param name="desc">消息备注描述性信息</param>
        /// <returns>向消息通道提交消息发布的请求结果</returns>
        public async Task SubmitPublishMessageRequest(IMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.OnlyOnce, bool receipt = true, string cronExpression = "", string desc = "")
        {
            // Submitting before HostedApp has started throws instead of queuing the message.
            if (!HostedApp.Instance.IsStarted) { throw new Exception("Message Host is not Started"); }
            var submitResult = await HostedApp.Instance.SubmitPublishMessageRequest(msg, publishPolicy, receipt, cronExpression, desc);
            // An empty description or cron expression is logged as 空, and the outcome as 成功 or as
            // 失败 followed by the server message.
            this.LogInfo(ResultCode.RequestPublishMessage, string.IsNullOrEmpty(desc) ? "空" : desc, msg.GetType().FullName, msg.Key, string.IsNullOrEmpty(cronExpression) ? "空" : cronExpression, submitResult.Success ? "成功" : "失败," + submitResult.Message);
        }


        /// <summary>
        /// 提交待发布的消息
        /// </summary>
        /// <returns></returns>
        public async Task SubmitPublishMessageRequest(IPublishMessage message)
        {
            var submitResult = await HostedApp.Instance.SubmitPublishMessageRequest(message);
            this.LogInfo(ResultCode.RequestPublishMessage, string.IsNullOrEmpty(message.Description) ? "空" : message.Description, message.GetType().FullName, message.Key, string.IsNullOrEmpty(message.CronExpression) ? "空" : message.CronExpression, submitResult.Success ? "成功" : "失败," + submitResult.Message);
        }

        /// <summary>
        /// 提交待发布的消息, 返回提交结果
        /// </summary>
        public new async Task<SendMessageResult> SendMessageAsync(IPublishMessage message)
        {
            // Returns the submit outcome to the caller instead of logging it, copying success,
            // message and data into a SendMessageResult; the new modifier hides a base-class
            // member of the same name.
            var submitResult = await HostedApp.Instance.SubmitPublishMessageRequest(message);
            return new SendMessageResult(submitResult.Success, submitResult.Message, submitResult.Data);
        }

        public object[] GetAllHandlersInfo()
        {
            return HostedApp.Instance.GetAllHandlersInfo();
        }
    }
}
