/*
 * Abstract base for message client host services that each subclass configures through the
 * abstract config getters. Every publish, subscribe and register call reads its channel name from
 * GetMessageHttpClientConfig. It then forwards the call to the global HostedApp.Instance and logs
 * the outcome with a ResultCode. The access-token and channel checks compare incoming values with
 * that same config, ignoring case. Most of the publish-side methods require the host to have
 * started, so InitialMessageHost or other startup code must run before them.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Message;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// 消息Client服务主机服务基础类型
    /// </summary>
    public abstract class MessageClientHostServiceBase : BaseService, IMessageClientHostService
    {
        /// <summary>
        /// 服务生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Runtime;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageClientHostServiceBase() : base(false)
        {
        }

        #region 消息路由, 外部接口专用:后续可以按照消息类型等进行多种权限判断



        /// <summary>
        /// 检验消息主机AccessToken
        /// </summary>
        public virtual bool CheckMessageHostAccessToken(string accessToken)
        {
            //空地址
            if (string.IsNullOrEmpty(accessToken))
            {
                // A null or empty token is rejected before the config is read.
                return false;
            }

            //auto ignore case 自动忽略大小写
            IMessageHttpClientConfig _config = this.GetMessageHttpClientConfig();
            // Both sides are lowered with the current culture, so "AbC" matches a configured
            // "abc". A missing config means no token is valid.
            return _config != null && _config.AccessToken.ToLower() == accessToken.ToLower();
        }

        /// <summary>
        /// 检验消息主机通道名称
        /// </summary>
        public virtual bool CheckMessageChannel(string channel)
        {
            //空地址
            if (string.IsNullOrEmpty(channel))
            {
                // A null or empty channel is rejected before the config is read.
                return false;
            }

            //auto ignore case 自动忽略大小写
            IMessageHttpClientConfig _config = this.GetMessageHttpClientConfig();
            // The comparison ignores case in the same way as the token check, and a missing config
            // rejects every channel.
            return _config != null && channel.ToLower() == _config.ChannelName.ToLower();
        }

        #endregion




        #region IMessageClientHostService

        /// <summary>
        /// 自动订阅
        /// </summary>
        public async Task Subscribe<THandler>() where THandler : class, IMessageHandlerService, new()
        {
            // This value is not read later in the method. The guard below checks only that a
            // config exists, not that the host has started.
            var hostIsStarted = HostedApp.Instance.IsStarted;
            var config = this.GetMessageHttpClientConfig();
            if (config == null)
            {
                throw new Exception("Message Host is not Started");
            }

            // The handler is bound to the configured channel, and the host creates the handler
            // through the new() constraint.
            await HostedApp.Instance.Subscribe<THandler>(config.ChannelName);
            this.LogInfo(ResultCode.SubscriberRegister, config.ChannelName,
               typeof(THandler).FullName);
        }

        /// <summary>
        /// 异步注册消息发布者,通过反射特性获取描述信息
        /// </summary>
        /// <typeparam name="TMessage">消息类型</typeparam>
        public async Task PublisherRegister<TMessage>() where TMessage : IMessage
        {
            // Registration is refused until the global host reports that it has started.
            if (!HostedApp.Instance.IsStarted)
            {
                throw new Exception("Message Host is not Started");
            }

            var messageType = typeof(TMessage);
            var channelName = this.GetMessageHttpClientConfig().ChannelName;

            //注册
            await HostedApp.Instance.PublisherRegister<TMessage>(channelName);

            // The description comes from MyClassAttribute on the message type, if the attribute is
            // present.
            string description = messageType.GetCustomAttribute<MyClassAttribute>()?.Description;

            if (string.IsNullOrEmpty(description))
            {
                // With no attribute or an empty description, the log entry says that the attribute
                // is missing instead of leaving the text blank.
                description = "未绑定" + typeof(MyClassAttribute).FullName + "特性或未设置描信息。";
            }

            this.LogInfo(ResultCode.PusblisherRregister, channelName,
               messageType.FullName, description);
        }

        /// <summary>
        /// 异步注册消息发布者,人工设置描述信息
        /// </summary>
        /// <param name="messageType">消息类型</param>
        /// <param name="description">描述</param>
        public async Task PublisherRegister(string messageType, string description)
        {
            if (!HostedApp.Instance.IsStarted)
            {
                throw new Exception("Message Host is not Started");
            }

            // Unlike the generic overload, this overload needs a description from the caller and
            // throws when it is empty.
            if (string.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException(nameof(description));
            }

            var channelName = this.GetMessageHttpClientConfig().ChannelName;

            // 异步注册
            await HostedApp.Instance.PublisherRegister(channelName, messageType, description);
            this.LogInfo(ResultCode.PusblisherRregister, channelName,
               messageType, description);
        }

        /// <summary>
        /// 异步发布消息,不需要返回值
        /// </summary>
        /// <param name="msg">消息对象</param>
        /// <param name="publishPolicy">发布策略</param>
        /// <param name="receipt">是否接收返回值</param>
        /// <param name="cronExpression">cron表达式,如果不为空,则不理会publishPolicy参数的值, 只依据cronExpression按照定时任务方式进行发布,不能为五个空白字符串,也不能为null, 如果不为空,可参考ICronSchedule的解析结果</param>
        /// <param name="desc">定时消息描述信息</param>
        public async Task SubmitPublishMessageRequest(IMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.WaitPublished, bool receipt = true, string cronExpression = "", string desc = "")
        {
            // This guard comes before the config read, so an unstarted host fails here with no
            // call to HostedApp.
            if (!HostedApp.Instance.IsStarted)
            {
                throw new Exception("Message Host is not Started");
            }

            var channelName = this.GetMessageHttpClientConfig().ChannelName;

            // When cronExpression is not empty, publishPolicy is ignored and the message is
            // scheduled by the cron expression, as the parameter doc explains.
            var result = await HostedApp.Instance.SubmitPublishMessageRequest(channelName, msg, publishPolicy, receipt, cronExpression, desc);
            // Empty description and cron values are logged as "空". A failed result is not thrown:
            // it is logged as "失败," followed by result.Message.
            this.LogInfo(ResultCode.RequestPublishMessage, string.IsNullOrEmpty(desc) ? "空" : desc, msg.GetType().FullName,
               msg.Key, string.IsNullOrEmpty(cronExpression) ? "空" : cronExpression, result.Success ? "成功" : "失败," + result.Message);
        }

        /// <summary>
        /// 异步发布消息,不需要返回值
        /// </summary>
        /// <param name="message">消息对象</param>
        public async Task SubmitPublishMessageRequest(IPublishMessage message)
        {
            // Unlike the overload above, this overload does not check HostedApp.Instance.IsStarted
            // before the call.
            var channelName = this.GetMessageHttpClientConfig().ChannelName;

            var result = await HostedApp.Instance.SubmitPublishMessageRequest(channelName, message);
            this.LogInfo(ResultCode.RequestPublishMessage, string.IsNullOrEmpty(message.Description) ? "空" : message.Description, message.GetType().FullName,
               message.Key, string.IsNullOrEmpty(message.CronExpression) ? "空" : message.CronExpression, result.Success ? "成功" : "失败," + result.Message);
        }

        /// <summary>
        /// 异步发布消息, 返回SendMessageResult
        /// </summary>
        public async Task<SendMessageResult> SendMessageAsync(IPublishMessage message)
        {
            var channelName = this.GetMessageHttpClientConfig().ChannelName;
            // The message itself carries the description, cron expression and key that are used in
            // the log line below.
            var result = await HostedApp.Instance.SendMessageAsync(channelName, message);
            this.LogInfo(ResultCode.RequestPublishMessage, string.IsNullOrEmpty(message.Description) ? "空" : message.Description, message.GetType().FullName,
               message.Key, string.IsNullOrEmpty(message.CronExpression) ? "空" : message.CronExpression, result.Success ? "成功" : "失败," + result.Message);
            // The result goes back to the caller, who must check Success, because a failed send is
            // only logged.
            return result;
        }



        #endregion

        #region 抽象成员定义




        /// <summary>
        /// 获取消息客户端Http模式配置对象
        /// </summary>
        public abstract IMessageHttpClientConfig GetMessageHttpClientConfig();

        /// <summary>
        /// 得到消息长连接客户端配置
        /// </summary>
        public abstract IMessageWebSocketClientConfig GetMessageWebSocketClientConfig();

        /// <summary>
        /// 得到WebPipe的客户端配置
        /// </summary>
        public abstract IMessagePipeClientConfig GetMessagePipeClientConfig();

        /// <summary>
        /// 异步初始化消息主机
        /// </summary>
        public abstract Task InitialMessageHost();



        #endregion
    }

}
