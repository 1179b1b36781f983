/*
 * Message handlers for a client–server messaging framework, covering the connection and login
 * handshake, publisher registration, publish requests, subscriptions and receipts. On the client
 * side, ClientConnectedMessageHandler records the server-side channel name and answers with a
 * ClientLoginMessage. On the server side, ClientLoginMessageHandler checks the authorization code,
 * marks the application logged in and answers with a ClientLoginResultMessage. The client's
 * ClientLoginResultMessageHandler then sets its heartbeat interval and may re-register publishers
 * and subscribers. Each handler returns a MessageHandleResult holding a success flag, a text and
 * an optional JSON MessageEntity. The handlers share state through HostedApp.Instance,
 * ServerApp.Instance and the application objects.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Log;
using System.Threading.Tasks;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息处理程序虚基类
    /// </summary>
    /// <typeparam name="TMessage">相关消息类型</typeparam>
    abstract class MessageHandlerInnerService<TMessage> : InnerMessageHandlerService<TMessage>, IMessageHandlerService where TMessage : IMessage, new()
    {
        public MessageHandlerInnerService() : base() { }
        public MessageHandlerInnerService(string key) : base(key) { }
        /// <summary>
        /// Each handler reports monitoring data through a new MonitorInfo built around itself.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

    }

    /// <summary>
    /// 处理来自服务端的【客户端链接成功】消息处理服务
    /// </summary>
    [MyClass("处理来自服务端的【客户端链接成功】消息处理服务", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class ClientConnectedMessageHandler : MessageHandlerInnerService<ClientConnectedMessage>
    {
        /// <summary>
        /// Marks this handler as a client-side one; the server-side handlers below return
        /// HostType.Server instead.
        /// </summary>
        public override HostType HostType => HostType.Client;

        public ClientConnectedMessageHandler(string hostKey) : base(hostKey) { }
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientConnectedMessage message, IMessageSendChannel sendChannel)
        {
            return await Task.Run<MessageHandleResult<ClientConnectedMessage>>(() =>
            {
                // The data key is prefixed with the local channel name, so a channel named "ch1"
                // stores under "ch1:ChannelNameInServer" and several channels can keep their own
                // server names.
                application.AddData(sendChannel.ChannelName + ":ChannelNameInServer", message.ChannelNameInServer);
                sendChannel.OppositeName = message.ChannelNameInServer;
                // Assumes the application is a MessageClientApplication, since HostKey and
                // AuthorizationCode are read from it with no null check.
                var app = application as MessageClientApplication;
                // ChannelNameInClient lets the server set its own OppositeName for this channel in
                // ClientLoginMessageHandler, which mirrors the assignment just above.
                var msg = new ClientLoginMessage(app.HostKey)
                {
                    AuthorizationCode = app.AuthorizationCode,
                    ClientProgram = SysMonitor.GetEntryAssemblyName(),
                    Text = "From ClientConnectedMessage",
                    ChannelNameInClient = sendChannel.ChannelName
                };
                MessageEntity entity = new MessageEntity(msg, MessageFromHostType.Client, BodyFormatType.JSON);
                // The login message becomes the reply entity, marked as coming from the client and
                // serialized as JSON.
                return new MessageHandleResult<ClientConnectedMessage>(true, "", entity);
            });
        }
    }
    /// <summary>
    /// 客户端登录消息处理服务,消息由客户端发送给服务端
    /// </summary>
    [MyClass("客户端登录消息处理服务,消息由客户端发送给服务端", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class ClientLoginMessageHandler : MessageHandlerInnerService<ClientLoginMessage>
    {
        /// <summary>
        /// Scoped lifetime, unlike the other handlers here, which keep the base class default.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Scoped;
        public override HostType HostType => HostType.Server;

        public ClientLoginMessageHandler(string hostKey) : base(hostKey) { }
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientLoginMessage message, IMessageSendChannel sendChannel)
        {

            var log = ServicesContainer.GetService<ILogService>();
            var serversManager = ServicesContainer.GetService<IServersCollectionManageService>();

            // Only server-side channels carry a ServerId, so the channel must implement
            // IMessageSendChannelInServer; the id selects the server scope whose heartbeat
            // interval and client checks are used below.
            var serverScope = serversManager.GetServer(((IMessageSendChannelInServer)sendChannel).ServerId);
            MessageClientApplication app = sendChannel.ToApplication as MessageClientApplication;
            // The code already held by the connected application must equal the one sent in the
            // login message. On mismatch the handler fails with no reply entity, so the client
            // never gets a ClientLoginResultMessage.
            if (app.AuthorizationCode != message.AuthorizationCode)
            {
                return new MessageHandleResult<ClientLoginMessage>(false, "非法链接；HostKey: " + message.HostKey, null);
            }
            log.Info(ResultCodes.ClientLoginMessage, message.Text + $"==>HostKey:{message.HostKey},要求心跳间隔:{serverScope.ClientHeartingInterval}秒");

            // Lets this server-side channel know the client's channel name, the counterpart of the
            // client storing the server's name.
            sendChannel.OppositeName = message.ChannelNameInClient;

            // When the server scope accepts the client, its state is filled in and it is
            // registered; otherwise a failed login result is sent back.
            if (serverScope.CheckClientApplication(message))
            {
                await Task.Run(() =>
                {
                    //首先标记app已登录
                    app.HostKey = message.HostKey;
                    app.AuthorizationCode = message.AuthorizationCode;
                    app.Name = message.ClientProgram;
                    // The login time is stored as a long timestamp taken from the local clock.
                    app.LastLoggedinTime = DateTime.Now.ToLongTimeStamp();
                    app.IsLoggedIn = true;
                    // A null registration result leaves MerchId and ExpireAt at their previous
                    // values.
                    var registerResult = serverScope.RegisterClientApplication(message, app.FromIp);
                    if (registerResult != null)
                    {
                        app.MerchId = registerResult.MerchId;
                        app.ExpireAt = registerResult.ExpireAt;
                    }
                });
                // The success reply carries the host key and the server's required heartbeat
                // interval.
                return new MessageHandleResult<ClientLoginMessage>(true, "", new MessageEntity(new ClientLoginResultMessage(message.HostKey, true, serverScope.ClientHeartingInterval), MessageFromHostType.Server, BodyFormatType.JSON));
            }
            else
            {
                // The failure reply also reports how many publishers and subscribers the server
                // holds for this host key. The client re-registers when either count is zero.
                ClientLoginResultMessage errorMsg = new ClientLoginResultMessage(message.HostKey, false, serverScope.ClientHeartingInterval)
                {
                    PublishersCount = ServerApp.Instance.GetPublishers(message.HostKey).Length,
                    SubscribersCount = ServerApp.Instance.GetSubscribers(message.HostKey).Length

                };
                return new MessageHandleResult<ClientLoginMessage>(false, "", new MessageEntity(errorMsg, MessageFromHostType.Server, BodyFormatType.JSON));
            }

        }
    }


    /// <summary>
    /// 处理来自服务端的【客户端登录结果】消息处理服务
    /// </summary>
    [MyClass("处理来自服务端的【客户端登录结果】消息处理服务", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class ClientLoginResultMessageHandler : MessageHandlerInnerService<ClientLoginResultMessage>
    {
        /// <summary>
        /// Client side: this handler receives the server's answer to ClientLoginMessage.
        /// </summary>
        public override HostType HostType => HostType.Client;

        public ClientLoginResultMessageHandler(string hostKey) : base(hostKey) { }
        /// <summary>
        /// The heartbeat interval is clamped to at least 60, so a requested 30 becomes 60 while 90
        /// stays 90. The channel must implement IClientMessageChannel.
        /// </summary>
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientLoginResultMessage message, IMessageSendChannel sendChannel)
        {
            (sendChannel as IClientMessageChannel).HeartingInterval = message.HeartingInterval < 60 ? 60 : message.HeartingInterval;

            return await Task.Run<MessageHandleResult<ClientLoginResultMessage>>(async () =>
            {
                if (message.LoginSuccess)
                {
                    // IsLogin becomes true only when the result names this client's own host key.
                    // A failed login leaves IsLogin unchanged.
                    HostedApp.Instance.IsLogin = message.ClientHostKey == HostedApp.Instance.HostKey;
                }
                // Zero publishers or zero subscribers on the server means this client's
                // registrations are missing there. Subscriptions are resent first, then
                // publishers, each awaited in turn.
                if (message.PublishersCount == 0 || message.SubscribersCount == 0)
                {
                    await HostedApp.Instance.SubscribeAllSubscribers();
                    await HostedApp.Instance.RegisterAllPublishers();
                }
                LogDebug(ResultCodes.ClientLoginResuleMessage, HostedApp.Instance.IsLogin ? "客户端登录成功" : "客户端登录失败", HostedApp.Instance.HostKey);
                // The result always reports success with no reply entity, whatever the login
                // outcome.
                return new MessageHandleResult<ClientLoginResultMessage>(true, "", null);
            });
        }
    }

    /// <summary>
    /// 客户端发布者注册消息处理服务,消息由客户端发送给服务端
    /// </summary>
    [MyClass("客户端链接成功消息处理服务,消息由服务端发送给客户端", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class ClientPublisherRegisterMessageHandler : MessageHandlerInnerService<ClientPublisherRegisterMessage>
    {
        public override HostType HostType => HostType.Server;
        public ClientPublisherRegisterMessageHandler(string hostKey) : base(hostKey) { }
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientPublisherRegisterMessage message, IMessageSendChannel sendChannel)
        {
            var callbackMsg = await Task.Run<MessageHandleResultMessage>(() =>
            {
               // Publishers are registered under the application's key. A null publisher means
               // registration failed.
               var publisher = ServerApp.Instance.HandlePublisherRegister(application.Key, message.MessageSchemaKey, message.Description, sendChannel);
                // The callback carries ForMessageKey so the client can match it to its request.
                // The outer result stays true even when registration fails; the failure is
                // reported only through Success.
                return new MessageHandleResultMessage(HostKey)
                {
                    Success = publisher != null,
                    ForMessageKey = message.Key,
                    Message = ""
                };
            });
            return new MessageHandleResult<ClientPublisherRegisterMessage>(true, "", new MessageEntity(callbackMsg, MessageFromHostType.Server, BodyFormatType.JSON));
        }
    }

    /// <summary>
    /// 【客户端消息发布请求】消息 服务端处理程序,消息由客户端发送给服务端
    /// </summary>
    [MyClass("【客户端消息发布请求】消息 服务端处理程序,消息由客户端发送给服务端", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class ClientPublishMessageRequestMessageHandler : MessageHandlerInnerService<ClientPublishMessageRequestMessage>
    {
        public override HostType HostType => HostType.Server;
        public ClientPublishMessageRequestMessageHandler(string hostKey) : base(hostKey) { }
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientPublishMessageRequestMessage message, IMessageSendChannel sendChannel)
        {
            // The embedded entity is parsed as if sent from the server, and a MessageId is
            // required before anything is scheduled.
            MessageEntity entity = MessageEntity.Parse(message.MessageEntity, MessageFromHostType.Server);
            if (string.IsNullOrEmpty(entity.MessageId))
            {
                return new MessageHandleResult<ClientPublishMessageRequestMessage>(false, "The publish message property MessageId is null or empty", null);
            }
            // A schedule is created for every request, even one without a cron expression. Its
            // null or non-null value alone decides the returned success flag.
            var schedule = ServerApp.Instance.HandlePublishMessageSchedule(application.Key,
                entity, message.PublishPolicy, message.CronExpression, sendChannel);
            string msg = "";
            // With no cron expression the message is published at once, with the note passed
            // along. Otherwise publication is left to the schedule.
            if (string.IsNullOrEmpty(message.CronExpression))
            {
                msg = "立即发布(定时发布计划为空)";
                await ServerApp.Instance.HandlePublishMessage(application.Key, entity, message.PublishPolicy, sendChannel, msg);
            }
            else
            {
                msg = $"消息内容已提交，将按计划({message.CronExpression})发布";
            }

            return new MessageHandleResult<ClientPublishMessageRequestMessage>(schedule != null, msg, null);
        }
    }

    /// <summary>
    /// 处理客户端通过消息推送的方式发送的【消息订阅】请求,消息由客户端发送给服务端
    /// </summary>
    [MyClass("处理客户端通过消息推送的方式发送的【消息订阅】请求,消息由客户端发送给服务端", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class ClientSubscribeMessageMessageHandler : MessageHandlerInnerService<ClientSubscribeMessageMessage>
    {
        public override HostType HostType => HostType.Server;
        public ClientSubscribeMessageMessageHandler(string hostKey) : base(hostKey) { }
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientSubscribeMessageMessage message, IMessageSendChannel sendChannel)
        {
            var subscriber = await Task.Run(() =>
            {
                // Unlike publisher registration, the subscription is keyed by the channel's
                // ServerId rather than the application key. The message text is passed as well.
                return ServerApp.Instance.HandleSubscribeMessage(((IMessageSendChannelInServer)sendChannel).ServerId, message.MessageTypeName, message.HandlerType, message.GetText(),sendChannel);
            });
            // Success reflects whether a subscriber was created, while the outer result is always
            // true, as in publisher registration.
            MessageHandleResultMessage callbackMsg = new MessageHandleResultMessage(HostKey)
            {
                Success = subscriber != null,
                ForMessageKey = message.Key,
                Message = ""
            };
            return new MessageHandleResult<ClientSubscribeMessageMessage>(true, "", new MessageEntity(callbackMsg, MessageFromHostType.Server, BodyFormatType.JSON));
        }
    }


    /// <summary>
    /// 【消息处理服务】处理来自客户端的【消息回执】消息：用于处理发送消息后，收到的回执
    /// </summary>
    [MyClass("【消息处理服务】处理来自客户端的【消息回执】消息：用于处理发送消息后，收到的回执", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class MessageReceiptedFromClientMessageHandler : MessageHandlerInnerService<MessageReceiptedFromClientMessage>
    {
        public override HostType HostType => HostType.Server;
        public MessageReceiptedFromClientMessageHandler(string hostKey) : base(hostKey) { }
        /// <summary>
        /// Receipts from clients are acknowledged with a success result and no reply, with no state
        /// changed.
        /// </summary>
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, MessageReceiptedFromClientMessage message, IMessageSendChannel sendChannel)
        {
            await Task.Run(() =>
            {
            });
            return new MessageHandleResult<MessageReceiptedFromClientMessage>(true, "", null);
        }
    }


    /// <summary>
    /// 来自服务端的【消息回执】消息，消息处理服务：用于处理发送消息后，收到的回执
    /// </summary>
    [MyClass("来自服务端的【消息回执】消息，消息处理服务：用于处理发送消息后，收到的回执", ClassType.Service, UsingMode.NewInstanceByFramework)]
    class MessageReceiptedFromServerMessageHandler : MessageHandlerInnerService<MessageReceiptedFromServerMessage>
    {
        public override HostType HostType => HostType.Client;
        public MessageReceiptedFromServerMessageHandler(string hostKey) : base(hostKey) { }
        /// <summary>
        /// Receipts from the server are handled the same way on the client: success, no reply
        /// entity, no state changes.
        /// </summary>
        protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, MessageReceiptedFromServerMessage message, IMessageSendChannel sendChannel)
        {
            await Task.Run(() =>
            {
            });
            return new MessageHandleResult<MessageReceiptedFromServerMessage>(true, "", null);
        }
    }

}
