using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Providers;
using Torlador.Melbetro.Message.Workers;
using Xunit;

namespace Tests.P017;

// The schema key is the message's full type name: the server keeps subscriptions by schema key and routes an
// entity by its ContentType, the type name the client handlers match.
[MessageSchema("Tests.P017.P017Note", "P017测试消息")]
public interface IP017Note : IMessage
{
    string Text { get; set; }
}

[MessageSchemaBound(typeof(IP017Note))]
public class P017Note : SubscribeMessage, IP017Note
{
    public override bool DefaultReceipt { get; set; }
    public string Text { get; set; } = "";
    public override string GetText() => Text;
}

public class P017NoteHandler : BaseMessageHandlerService<P017Note>
{
    public static readonly ConcurrentDictionary<string, TaskCompletionSource<P017Note>> Received = new();
    public static Task<P017Note> Wait(string text) => Received.GetOrAdd(text, _ => new()).Task.WaitAsync(TimeSpan.FromSeconds(60));
    public override HostType HostType => HostType.Client;
    public override IMonitorInfo GetMonitorInfo() => null;
    protected override Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, P017Note message, IMessageSendChannel sendChannel)
    {
        Received.GetOrAdd(message.Text, _ => new()).TrySetResult(message);
        return Task.FromResult<IMessageHandleResult>(new MessageHandleResult<P017Note>());
    }
}

public class P017Schedule : IMessageSchedule
{
    public long MerchId { get; set; }
    public string HostClientId { get; set; } public string HostKey { get; set; } public string Authorization { get; set; }
    public string MessageTypeFullName { get; set; } public MessagePublishPolicy PublishPolicy { get; set; } public string MessageKey { get; set; }
    public BodyFormatType BodyFormat { get; set; } public string MessageData { get; set; } public bool Receipt { get; set; }
    public string Description { get; set; } public string CronExpression { get; set; } public string FromIp { get; set; }
}

/// <summary>
/// The host side of the message server (no part implements it): keeps the publish schedules and feeds the scheduled keys
/// to the publish job.
/// </summary>
public class P017ServerAdapter : BaseService, IMessageServerAdapterService, IPublishMessageJobFeedingService
{
    public readonly ConcurrentDictionary<string, P017Schedule> Schedules = new();
    public P017ServerAdapter() : base(false) { }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public override IMonitorInfo GetMonitorInfo() => null;
    public Task<string[]> GetMessageKeyListAsync() => Task.FromResult(Schedules.Values.Where(s => s.CronExpression != "").Select(s => s.MessageKey).ToArray());
    public IMessageSchedule AddMessgeSchedule(IOwner owner, string hostKey, MessageEntity entity, MessagePublishPolicy publishPolicy, string cron)
        => Schedules[entity.MessageId] = new P017Schedule { HostKey = hostKey, MessageKey = entity.MessageId, MessageTypeFullName = entity.ContentType,
            BodyFormat = entity.BodyFormat, MessageData = entity.Body, PublishPolicy = publishPolicy, CronExpression = cron };
    public IMessageSchedule GetMessageSchedule(IOwner owner, string messageKey) => Schedules.GetValueOrDefault(messageKey);
    public bool CheckClientHost(IOwner owner, string hostKey, string authorizationCode, string description) => true;
    public IMessageClientApplication RegisterClientHost(IOwner owner, string hostKey, string authorizationCode, int interval, string hostProgram, string fromIp) => null;
    public void UpdateClientHostStatus(IOwner owner, string clientId, string hostKey, string status) { }
    public Task LogSetReceiptedSendAsync(IOwner owner, IMessageEntity entity) => Task.CompletedTask;
    public Task LogMessageToQueueAsync(IOwner owner, IMessageEntity entity) => Task.CompletedTask;
    public Task LogHandledResultAsync(IOwner owner, IMessageEntity entity, IMessageHandleResult result) => Task.CompletedTask;
    public Task ReceivedMessageAsync(IOwner owner, MessageEntity entity, ChannelProtocolType protocolType, IMessageClientApplication clientApplication) => Task.CompletedTask;
    public string MessageTypeRegister(IOwner owner, string hostKey, string msgTypeName, string msgTypeGuiId, AuthorizationScope scope, string schema, string description) => msgTypeGuiId;
    public ISubscriber[] GetSubscribers(IOwner owner, string contentType) => new ISubscriber[0];
    public ISubscriber[] GetAllSubscribers(IOwner owner) => new ISubscriber[0];
    public void SetSubscriberDisabled(IOwner owner, ISubscriber subscriber) { }
    public ISubscriber SubscriberRegister(IOwner owner, string hostKey, string handlerType, string messageType, ChannelProtocolType channelType, string channelName, string description) => null;
    public IPublisher PublisherRegister(IOwner owner, string hostKey, string messageType, string description) => null;
    public JsonObject DecryptAuthorizationCode(string code) => null;
    public void AddPublishLog(IMessageEntity entity, string hostKey, bool success, string msg) { }
}

public class P017PipeConfig : IMessagePipeClientConfig
{
    public string ChannelName => "p017_pipe";
    public bool Enable => true;
    public string AuthorizationCode => "p017";
    public string ServerEndpointAddress => "127.0.0.1";
    public int ServerEndpointPort { get; init; }
}

/// <summary>
/// The message server (ServerApp, a WebSocket server and a TCP pipe server on 127.0.0.1) and a client (HostedApp) on the
/// pipe, in this process (both apps are process-wide): the client subscribes P017NoteHandler and registers as publisher of P017Note.
/// </summary>
public sealed class P017Bus
{
    public P017ServerAdapter Adapter { get; } = new();

    public P017Bus()
    {
        Start().GetAwaiter().GetResult();
    }

    private async Task Start()
    {
        ServicesContainer.AddServices(Adapter);
        await ServerApp.Instance.StartAsync(Adapter, CancellationToken.None);
        // a second server first: the pipe server must keep its own id
        await ServerApp.Instance.UseWebSocketsServer("p017-ws", true, false, _ => { });
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        await ServerApp.Instance.UsePipeServer("p017-pipe", "127.0.0.1", port, true, false, _ => { }).WaitAsync(TimeSpan.FromSeconds(10));

        await HostedApp.Instance.StartAsync(CancellationToken.None);
        await HostedApp.Instance.UsePipeClientMessageChannel(new P017PipeConfig { ServerEndpointPort = port }, CancellationToken.None);
        await HostedApp.Instance.SubscribeAsync<P017NoteHandler>();
        await HostedApp.Instance.PublisherRegisterAsync<P017Note>();
    }
}

[Collection(P013App.Name)]
public class MessageTests : IClassFixture<P017Bus>
{
    private readonly P017Bus _bus;

    public MessageTests(P017Bus bus) => _bus = bus;

    [Fact]
    public async Task PublishedMessageReachesTheSubscribedHandler()
    {
        var result = await HostedApp.Instance.SubmitPublishMessageRequest(new P017Note { Text = "now" }, MessagePublishPolicy.All, true, "", "P017");

        Assert.True(result.Success, result.Message);
        Assert.Equal("now", (await P017NoteHandler.Wait("now")).Text);
    }

    [Fact]
    public async Task ScheduledMessageIsPublishedByThePublishJob()
    {
        var note = new P017Note { Text = "scheduled" };
        await HostedApp.Instance.SubmitPublishMessageRequest(note, MessagePublishPolicy.All, true, "Daily 15:30", "P017");
        for (var i = 0; i < 100 && !_bus.Adapter.Schedules.ContainsKey(note.Key); i++) await Task.Delay(100);

        var worker = new PublishMessageJobWorker();
        var provider = new PublishMessageTimerProvider();
        provider.Bind(worker.GetTimerJob(), worker.GetSchedule());
        Assert.True((await provider.ExecuteAsync(null)).Success);

        Assert.Equal("scheduled", (await P017NoteHandler.Wait("scheduled")).Text);
    }
}
