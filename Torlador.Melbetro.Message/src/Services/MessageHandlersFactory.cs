/*
 * Holds the registered message handlers and dispatches each incoming message entity to the
 * handlers whose message type full name matches the entity's ContentType. A message can be handled
 * at once with HandleMessageAsync, or buffered with PutMessageToQueue and later drained by
 * HandleMessageAllAsync. The token from GetSleepCanncelToken is the wake-up signal between the
 * two: enqueuing cancels it while no drain is running, so a loop sleeping on that token can start
 * draining. Dispatch passes application, entity and channel as an argument array, and both
 * GetAllInnerServices and OnInnerServiceExecuteAsync read that array by index.
 */
using System.Reflection;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Message.Entities;

namespace Torlador.Melbetro.Message.Services;
internal class MessageHandlersFactory : ExecutorServicesFactoryBase<IMessageHandlerService, IMessageHandleResult>, IMessageHandlersFactory
{
    /// <summary>
    /// This is true only while HandleMessageAllAsync is draining; PutMessageToQueue skips the
    /// wake-up signal while it is set.
    /// </summary>
    private bool _is_working = false;
    //消息缓存队列
    private IMessageCacheQueue MessageCacheQueue { get; set; } = new MessageCacheQueue();
    /// <summary>
    /// 生命周期范围,外部只能指定Global或者Scope
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Global;

    public bool IsEmpty => this.MessageCacheQueue.IsEmpty;

    /// <summary>
    /// Once cancelled, this source is replaced rather than reused, so callers must fetch the token
    /// again after each wake-up.
    /// </summary>
    private CancellationTokenSource _cancellationToken = new CancellationTokenSource();
    public override ServiceExecutePolicy ExecutePolicy { get; set; } = ServiceExecutePolicy.Async;

    #region 构造函数
    public MessageHandlersFactory() : base(new IMessageHandlerService[0])
    {
    }
    #endregion

    public object[] GetAllHandlersInfo()
    {
        // MessageType is read from the first generic argument of each handler's direct base type,
        // so every registered handler must derive directly from a generic base for this projection
        // to work.
        var infos = this.GetAllInnerServices().Select(p => new
        {
            type = p.GetType().FullName,
            hostType = p.HostType.ToString(),
            desc = p.GetType().GetCustomAttribute<MyClassAttribute>()?.Description,
            MessageType = p.GetType().BaseType.GenericTypeArguments[0].FullName,
            BaseDesc = p.GetType().BaseType.GetCustomAttribute<MyClassAttribute>()?.Description
        }).ToArray();
        return infos;
    }

    public IMessageHandlerService GetHandlerByMessageType(Type messageType)
    {
        // This compares Type objects exactly and returns the first match or null; unlike dispatch,
        // it does not compare names case-insensitively.
        return this.GetAllInnerServices().Where(p => p.MessageType == messageType).FirstOrDefault();
    }

    public IMessageHandlerService GetHandler(Type handlerType)
    {
        // Looks up the handler by the string form of its type's GUID.
        return this.GetInnerService(handlerType.GUID.ToString());
    }

    #region is_working
    public CancellationToken GetSleepCanncelToken(bool reset = false)
    {
        // A new source is created when the old one has already been cancelled or when reset is
        // requested; for example, after a wake-up the next call hands out a fresh, uncancelled
        // token.
        if (_cancellationToken.IsCancellationRequested || reset)
        {
            _cancellationToken = new CancellationTokenSource();
        }
        return _cancellationToken.Token;
    }
    #endregion

    public void PutMessageToQueue(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel)
    {
        MessageCacheQueue.Enqueue(application, messageEntity, sendChannel);
        // The current token is cancelled only when no drain is running. During a drain the new
        // item is still reached, because the loop checks Count on every pass.
        if (_is_working == false && _cancellationToken != null)
        {
            if (!_cancellationToken.IsCancellationRequested)
            {
                _cancellationToken.Cancel();
            }
        }
    }

    /// <summary>
    /// 处理全部消息
    /// </summary>
    public async Task HandleMessageAllAsync(Func<IMessageEntity, IMessageHandleResult,Task> callback)
    {
        //消息处理
        _is_working = true;
        // The loop runs until Count is zero, so items enqueued during the drain are handled in the
        // same run; a null dequeue is skipped.
        while (MessageCacheQueue.Count > 0)
        {
            var cacheItem = MessageCacheQueue.Dequeue();
            if (cacheItem != null)
            {
                var rs = await HandleMessageAsync(cacheItem.Application, cacheItem.MessageEntity,cacheItem.SendMessageChannel);
                // The callback receives each entity with its result in queue order, after its
                // handler has finished.
                await callback(cacheItem.MessageEntity, rs);
            }
        }
        _is_working = false;
    }

    /// <summary>
    /// 处理消息(返回值为null处理失败；否则表示处理成功)
    /// </summary>
    /// <param name="application">客户端程序</param>
    /// <param name="messageEntity"></param>
    /// <param name="sendChannel">处理完成的消息将会调度通道发送出去</param>
    /// <returns></returns>
    public async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, IMessageEntity messageEntity, IMessageSendChannel sendChannel)
    {
        // The arguments must stay in the order application, entity, channel, because the override
        // and the filter read them by index.
        var rs = await this.InnerServiceExecuteAsync(application, messageEntity, sendChannel);
        // A null result means no handler produced one, for example when none is registered for
        // this ContentType; it is replaced with a failed result, so the value returned here is
        // never null.
        if (rs == null)
        {
            rs = new MessageHandleResult(messageEntity.ContentType, false, "消息处理失败:无返回结果，检查是否注册相应Handler", null);
        }
        if (!rs.Success)
        {
            this.LogError<ResultCodes>(ResultCodes.MessageHandleFailedInServer, rs.Message, rs.MessageType);
        }
        return rs;
    }

    /// <summary>
    /// 调用实际的方法进行执行
    /// </summary>
    /// <param name="handler"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    protected override async Task<InnerServiceExecuteResult<IMessageHandleResult>> OnInnerServiceExecuteAsync(IMessageHandlerService handler, params object[] args)
    {
        var application = (IMessageApplication)args[0];
        var messageEntity = (IMessageEntity)args[1];
        var sendChannel = (IMessageSendChannel)args[2];
        IMessageHandleResult? rs = null;

        #region HostType判断和Message类型名称判断
        // HostType is a flag set: a server application needs the Server bit and a client
        // application needs the Client bit. When the bitwise AND is zero, the handler gets a
        // failed result and is never invoked.
        if (application.Type == ApplicationType.Server && (handler.HostType & MessageHandleScopeType.Server) <= 0)
        {
            rs = new MessageHandleResult(messageEntity.ContentType, false, $"HostType不匹配，宿主程序类型:{application.Type},处理程序({handler.GetType().FullName})类型:{handler.HostType}", null);
            return new InnerServiceExecuteResult<IMessageHandleResult>(rs, false);
        }
        if (application.Type == ApplicationType.Client && (handler.HostType & MessageHandleScopeType.Client) <= 0)
        {
            rs = new MessageHandleResult(messageEntity.ContentType, false, $"HostType不匹配，宿主程序类型:{application.Type},处理程序({handler.GetType().FullName})类型:{handler.HostType}", null);
            return new InnerServiceExecuteResult<IMessageHandleResult>(rs, false);
        }
        #endregion

        // Type names are compared case-insensitively via ToLower, so "A.B.Msg" and "a.b.msg"
        // match.
        if (messageEntity.ContentType.ToLower() == handler.MessageTypeFullName.ToLower())
        {
            try
            {
                rs = await handler.HandleMessageAsync(application, messageEntity, sendChannel);
                //回复消息
                if (rs != null && rs.ReplyMessage != null)
                {
                    // A reply produced by the handler goes back over the same channel the message
                    // came in on, before the result is returned.
                    await sendChannel.SendAsync(rs.ReplyMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the handler or from sending the reply become a failed result and
                // a console line instead of propagating, so one failing handler does not stop a
                // queue drain.
                rs = new MessageHandleResult(messageEntity.ContentType, false, "发生异常：" + ex.Message, null);
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "【Error】【用户操作】-【消息处理发生异常】" + ex.ToString());
            }
            return new InnerServiceExecuteResult<IMessageHandleResult>(rs, false);
        }
        rs = new MessageHandleResult(messageEntity.ContentType, false, $"消息类型({messageEntity.ContentType})与处理程序类型({handler.GetType().FullName})不匹配", null);
        return new InnerServiceExecuteResult<IMessageHandleResult>(rs, false);
    }

    /// <summary>
    /// 添加过滤条件
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override IMessageHandlerService[] GetAllInnerServices(params object[] args)
    {
        var services = base.GetAllInnerServices(args);
        // With no arguments, every handler is returned; with an entity at index 1, only the
        // handlers whose type name matches its ContentType case-insensitively are returned.
        if (args == null || args.Length == 0) return services;
        if (args.Length > 1 && args[1] is IMessageEntity messageEntity)
        {
            return services.Where(p => p.MessageTypeFullName.ToLower() == messageEntity.ContentType.ToLower()).ToArray();
        }
        return services;
    }
}
