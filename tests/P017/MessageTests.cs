using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Tests.P009;
using Tests.P013;
using Tests.P015;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Job.Messages;
using Torlador.Melbetro.Message.Pipelines;
using Torlador.Melbetro.Message.Workers;
using Torlador.Melbetro.SAAS.Entities;
using Xunit;
// 015 (Job) has a HostedApp too
using HostedApp = Torlador.Melbetro.Message.HostedApp;

namespace Tests.P017;

// A schema key that is not the type's name, as the code's own messages have (015 JobActionMessage: "ApiHostNodeMessage"):
// the server keeps a subscriber under the message's full type name, the entity ContentType it routes by and the client
// handlers match.
[MessageSchema("P017Note", "P017测试消息")]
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

/// <summary>
/// What the handler got: a note's text, and the protocol of the channel it came by.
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

/// <summary>
/// The program's message client host (023 MessageClientHostService, started by P009Server over its HTTP channel to the
/// program's own message server, 017's process-wide HostedApp) with P017NoteHandler subscribed and the publisher of P017Note
/// registered. Beside that HTTP channel the client gets a WebSocket and a pipe channel on the program's server, which the tests
/// send publish requests on.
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
        // the host is up once its job action handler (015) is subscribed on the program's server
        await JobHostTests.Until(() => ServerApp.Instance.GetAllSubscribers().Any(s => s.MessageTypeFullName == typeof(JobActionMessage).FullName));
        await app.SubscribeAsync<P017NoteHandler>();
        await app.PublisherRegisterAsync<P017Note>();
        await JobHostTests.Until(() => ServerApp.Instance.GetAllSubscribers().Any(s => s.MessageTypeFullName == typeof(P017Note).FullName));

        await app.UseWebSocketClientMessageChannel(new MessageWebSocketClientConfig
        {
            ChannelName = "p017_ws", AuthorizationCode = "p017", ServerEndpoint = $"ws://{site.Authority}/"
        }, CancellationToken.None);
        await app.UsePipeClientMessageChannel(new MessagePipeClientConfig
        {
            ChannelName = "p017_pipe", AuthorizationCode = "p017", ServerEndpointPort = P009Server.MessagePipePort
        }, CancellationToken.None);
        var hub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
        await JobHostTests.Until(() => new[] { "p017_ws", "p017_pipe" }.All(channel => !string.IsNullOrEmpty(hub.GetChannel(channel)?.OppositeName)));
    }
}

[Collection(P013App.Name)]
public class MessageTests : IClassFixture<P017Bus>
{
    /// <summary>
    /// A publish request (017's ClientPublishMessageRequestMessage, internal to it) sent on one of the client's channels.
    /// </summary>
    internal static async Task PublishOn(string channel, P017Note note)
    {
        var request = new MessageEntity(MessageFromHostType.Client).SetBodyString(Guid.NewGuid().ToString(), "Torlador.Melbetro.Message.ClientPublishMessageRequestMessage",
            new JsonObject { ["MessageEntity"] = MessageEntity.ToBase64(new MessageEntity(note, MessageFromHostType.Client)), ["PublishPolicy"] = MessagePublishPolicy.All });
        var result = await ServicesContainer.GetService<IClientMessageSendChannelHubService>().GetChannel(channel).SendAsync(request);
        Assert.True(result.Success, result.Message);
    }

    [Fact]
    public async Task AMessagePublishedOverHttpWebSocketOrPipeReachesItsSubscriberThroughTheClientCallback()
    {
        var result = await HostedApp.Instance.SubmitPublishMessageRequest(new P017Note { Text = "by http" }, MessagePublishPolicy.All, true, "", "P017");
        Assert.True(result.Success, result.Message);
        await PublishOn("p017_ws", new P017Note { Text = "by websocket" });
        await PublishOn("p017_pipe", new P017Note { Text = "by pipe" });

        // the subscriber's channel is the client host's HTTP channel: the server posts to its notifymessage callback
        foreach (var text in new[] { "by http", "by websocket", "by pipe" })
        {
            Assert.Equal(ChannelProtocolType.HttpApi, await P017Received.Wait(text));
        }
    }

    [Fact]
    public async Task AWebSocketClientLogsInWithTheAuthorizationItConnectedWith()
    {
        // the channel's own login (017's WebSocketClientMessageChannel, internal to it); its connect sent the code as its
        // Authorization header
        var channel = ServicesContainer.GetService<IClientMessageSendChannelHubService>().GetChannel("p017_ws");
        await (Task)channel.GetType().GetMethod("LoginAsync")!.Invoke(channel, null)!;

        var server = ServicesContainer.GetService<IWebSocketServerService>();
        await JobHostTests.Until(() => server.ClientMessageChannels.Any(c => ((IMessageClientApplication)c.ToApplication).IsLoggedIn));
    }

    [Fact]
    public async Task AWebSocketClientLogsInOnceConnected()
    {
        // a channel of its own: the client answers the server's connection-success message with its login
        await HostedApp.Instance.UseWebSocketClientMessageChannel(new MessageWebSocketClientConfig
        {
            ChannelName = "p017_ws_login", AuthorizationCode = "p017_login", ServerEndpoint = $"ws://{new P009Server().Client.BaseAddress!.Authority}/"
        }, CancellationToken.None);

        var server = ServicesContainer.GetService<IWebSocketServerService>();
        await JobHostTests.Until(() => server.ClientMessageChannels.Any(c => c.ToApplication is IMessageClientApplication { AuthorizationCode: "p017_login", IsLoggedIn: true }));
    }

    [Fact]
    public async Task AScheduledMessageIsPublishedByTheProgramsPublishJob()
    {
        var note = new P017Note { Text = "scheduled" };
        await HostedApp.Instance.SubmitPublishMessageRequest(note, MessagePublishPolicy.All, true, "Daily 15:30", "P017");
        var adapter = ServicesContainer.GetService<IMessageServerAdapterService>();
        await JobHostTests.Until(() => adapter.GetMessageSchedule(null, note.Key) != null);
        Assert.Contains(note.Key, await ((IPublishMessageJobFeedingService)adapter).GetMessageKeyListAsync());

        // the program's job host runs its publish job (017 PublishMessageJobWorker) now rather than at the next quarter hour
        var jobs = ServicesContainer.GetService<ITimerHostService>();
        await JobHostTests.Until(() => jobs.GetJobWorkerList().OfType<PublishMessageJobWorker>().Any());
        var key = jobs.GetJobWorkerList().OfType<PublishMessageJobWorker>().Single().Job.JobKey;
        ServicesContainer.GetService<ITimerJobActionService>().PutJobToQueue(key, JobActionType.Execution, "立即执行");

        Assert.Equal(ChannelProtocolType.HttpApi, await P017Received.Wait("scheduled"));
    }
}

[Collection(P013App.Name)]
public class PipeServerTests
{
    [Fact]
    public async Task APipeServerOnAHostNameReceivesAMessageLongerThanItsReadBuffer()
    {
        var port = P009Server.FreePort();
        var received = new TaskCompletionSource<MessageEntity>();
        var server = new PipeServer("p017_pipe_test", "localhost", port, null);
        await server.StartListenAsync(channel => _ = server.StartReceiveAsync(channel, entity => received.TrySetResult(entity)), false);

        using var client = new TcpClient();
        await client.ConnectAsync(IPAddress.Loopback, port);
        var text = new string('x', 6000);
        await client.GetStream().WriteAsync(new MessageEntity(new P017Note { Text = text }, MessageFromHostType.Client).GetBytes());
        Assert.Equal(text, (await received.Task.WaitAsync(TimeSpan.FromSeconds(30))).GetBody<P017Note>().Text);
    }
}
