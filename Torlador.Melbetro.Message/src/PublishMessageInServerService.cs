/*
 * Queues message keys and publishes them later in background passes, and one instance serves both
 * the producer and the worker contracts. Producers enqueue a key and wake a sleeping worker by
 * cancelling the current sleep token. The worker sleeps on that token and calls PublishAllAsync,
 * which drains the queue and logs each subscriber through the adapter service. The queue,
 * _is_working and the cancellation source are the state the two sides share.
 */
using System;
using System.Collections.Concurrent;
using System.Security;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message;

internal class PublishMessageInServerService : BaseService, IPublishMessageToQueueService, IPublishMessageForWorkerService
{
    private IMessageAdapterService _adapterService;


    private ConcurrentQueue<string> _queue = new ConcurrentQueue<string>();

    private CancellationTokenSource _cancellationToken = new CancellationTokenSource();
    private bool _is_working=false;

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

    public bool IsEmpty { get => _queue.IsEmpty; }
    public PublishMessageInServerService(IMessageAdapterService adapterService) : base(false)
    {
       _adapterService = adapterService;
    }

    public void PutMessageContentKeyToQueue(string messageContentKey)
    {
        //将消息的key（主要内容后续都需要从缓存或数据库中获取）加入到队列

        _queue.Enqueue( messageContentKey );

        // While a pass is running, its loop keeps dequeuing, so no wake-up is needed.
        if (!_is_working)
        {
            // A source that is already cancelled is left as it is; GetSleepCanncelToken replaces
            // it when the worker asks with reset.
            if (_cancellationToken != null && !_cancellationToken.IsCancellationRequested)
            {
                //触发取消事件，以便让消息在队列中进行循环处理

                _cancellationToken.Cancel();

                //生成新的取消原点对象，以便再次使用
                _cancellationToken = new CancellationTokenSource();
            }
        }
      
    }


    public CancellationToken GetSleepCanncelToken(bool reset)
    {

        //如果为readonly,则不再重置
        if (_cancellationToken.IsCancellationRequested && reset)
        {
            // Without a fresh source, a delay on a token that is already cancelled would end at
            // once, and the worker would loop without sleeping.
            _cancellationToken = new CancellationTokenSource();
        }
        return _cancellationToken.Token;
    }


    public async Task PublishAllAsync()
    {
        if (IsEmpty) return;

        var serverMgr = ServicesContainer.GetService<IServerManageService>();

        string message_key = "";

        _is_working = true;
        try
        {
        while (_queue.TryDequeue(out message_key) == true)
        {

            //非广播的消息,需要从数据库中查询消息内容实体
            var messageContent = _adapterService.GetMessageContent(message_key);

            var subscribers=_adapterService.GetSubscribers(messageContent);

            //没有指定接收者，忽略此次发布请求
            if (subscribers.Length == 0)
            {
                continue;
            }

            foreach (var subscriber in subscribers)
            {

                // Subscribers with a null or empty HostClientId get no log entry; for example,
                // three subscribers where one lacks the id give two entries.
                if (string.IsNullOrEmpty(subscriber.HostClientId))
                {
                    continue;
                }


                // Nothing here sends the content (an IMessageContent is no IMessage), so the entry
                // says it was not sent.
                bool rs = false;
                string infomation = "";
                var channelName = subscriber.SubscribeChannel;
                //获得可用的发送通道
                var channels = serverMgr.GetSendChannels(channelName);

                _adapterService.AddPublishLog(messageContent, 0, rs, infomation);

            }
        }
        }
        finally
        {
            // Reset even when the adapter throws, so that a later enqueue can still wake the
            // worker.
            _is_working = false;
        }
    }

}
