using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Providers;
using Torlador.Melbetro.Message.Workers;
using Torlador.Melbetro.SAAS.Entities;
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

[MessageSchema("Tests.P017.P017WsNote", "P017测试消息(WebSocket)")]
public interface IP017WsNote : IMessage
{
    string Text { get; set; }
}

[MessageSchemaBound(typeof(IP017WsNote))]
public class P017WsNote : SubscribeMessage, IP017WsNote
{
    public override bool DefaultReceipt { get; set; }
    public string Text { get; set; } = "";
    public override string GetText() => Text;
}

/// <summary>
/// What the handlers got: a note's text, and the protocol of the channel it came by.
/// </summary>
public static class P017Received
{
    public static readonly ConcurrentDictionary<string, TaskCompletionSource<ChannelProtocolType>> ByText = new();
    public static Task<ChannelProtocolType> Wait(string text) => ByText.GetOrAdd(text, _ => new()).Task.WaitAsync(TimeSpan.FromSeconds(60));
    public static void Set(string text, IMessageSendChannel channel) => ByText.GetOrAdd(text, _ => new()).TrySetResult(channel.ProtocolType);
}

public class P017NoteHandler : BaseMessageHandlerService<P017Note>
{
    public override HostType HostType => HostType.Client;
    public override IMonitorInfo GetMonitorInfo() => null;
    protected override Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, P017Note message, IMessageSendChannel sendChannel)
    {
        P017Received.Set(message.Text, sendChannel);
        return Task.FromResult<IMessageHandleResult>(new MessageHandleResult<P017Note>());
    }
}

public class P017WsNoteHandler : BaseMessageHandlerService<P017WsNote>
{
    public override HostType HostType => HostType.Client;
    public override IMonitorInfo GetMonitorInfo() => null;
    protected override Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, P017WsNote message, IMessageSendChannel sendChannel)
    {
        P017Received.Set(message.Text, sendChannel);
        return Task.FromResult<IMessageHandleResult>(new MessageHandleResult<P017WsNote>());
    }
}

/// <summary>
/// A message client (HostedApp, process-wide) on the message server of the started program (P009Server): P017NoteHandler
/// subscribes over the pipe server, P017WsNoteHandler over the WebSocket server, and then the client, on the HTTP server end,
/// registers as publisher of both notes (the client sends on its HTTP channel once it has one).
/// </summary>
public sealed class P017Bus
{
    public P017Bus()
    {
        Start().GetAwaiter().GetResult();
    }

    private static async Task Start()
    {
        var site = new P009Server().Client.BaseAddress!;
        var app = HostedApp.Instance;
        await app.StartAsync(CancellationToken.None);

        await app.UsePipeClientMessageChannel(new MessagePipeClientConfig
        {
            ChannelName = "p017_pipe", AuthorizationCode = "p017", ServerEndpointPort = P009Server.MessagePipePort
        }, CancellationToken.None);
        await app.SubscribeAsync<P017NoteHandler>();

        await app.UseWebSocketClientMessageChannel(new MessageWebSocketClientConfig
        {
            ChannelName = "p017_ws", AuthorizationCode = "p017", ServerEndpoint = $"ws://{site.Authority}/"
        }, CancellationToken.None);
        await Until(() => (ServicesContainer.GetService<IClientMessageSendChannelHubService>().GetChannel("p017_ws").Socket as ClientWebSocket)?.State == WebSocketState.Open);
        await app.SubscribeAsync<P017WsNoteHandler>();

        await app.UseHttpApiClientMessageChannel(new MessageHttpClientConfig
        {
            ChannelName = "p017_http", AuthorizationCode = "p017",
            ServerEndpoint = $"{site}message/p017_http", ClientCallbackUrl = $"{site}notifymessage/p017_http"
        }, CancellationToken.None);
        await Until(() => ServerApp.Instance.GetServer(Server.Program.MessageHttpServerId).GetClientMessageChannel("p017_http") != null);
        await Until(() => ServerApp.Instance.GetAllSubscribers().Count(s => s.MessageTypeFullName.StartsWith("Tests.P017.")) == 2);
        await app.PublisherRegisterAsync<P017Note>();
        await app.PublisherRegisterAsync<P017WsNote>();
    }

    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 100 && !done(); i++) await Task.Delay(100);
        Assert.True(done());
    }
}

[Collection(P013App.Name)]
public class MessageTests : IClassFixture<P017Bus>
{
    [Fact]
    public async Task MessagePublishedOverHttpReachesItsPipeAndWebSocketSubscribers()
    {
        var result = await HostedApp.Instance.SubmitPublishMessageRequest(new P017Note { Text = "by pipe" }, MessagePublishPolicy.All, true, "", "P017");
        Assert.True(result.Success, result.Message);
        result = await HostedApp.Instance.SubmitPublishMessageRequest(new P017WsNote { Text = "by websocket" }, MessagePublishPolicy.All, true, "", "P017");
        Assert.True(result.Success, result.Message);

        Assert.Equal(ChannelProtocolType.Pipeline, await P017Received.Wait("by pipe"));
        Assert.Equal(ChannelProtocolType.WebSocket, await P017Received.Wait("by websocket"));
    }

    [Fact]
    public async Task ScheduledMessageIsPublishedByThePublishJob()
    {
        var note = new P017Note { Text = "scheduled" };
        await HostedApp.Instance.SubmitPublishMessageRequest(note, MessagePublishPolicy.All, true, "Daily 15:30", "P017");
        var adapter = ServicesContainer.GetService<IMessageServerAdapterService>();
        for (var i = 0; i < 100 && adapter.GetMessageSchedule(null, note.Key) == null; i++) await Task.Delay(100);
        Assert.Contains(note.Key, await ((IPublishMessageJobFeedingService)adapter).GetMessageKeyListAsync());

        var worker = new PublishMessageJobWorker();
        var provider = new PublishMessageTimerProvider();
        provider.Bind(worker.GetTimerJob(), worker.GetSchedule());
        Assert.True((await provider.ExecuteAsync(null)).Success);

        Assert.Equal(ChannelProtocolType.Pipeline, await P017Received.Wait("scheduled"));
    }
}
