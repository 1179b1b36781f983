/*
 * Connects this host to the message channel in the background once the host starts. It resolves
 * the message client adapter from the services container and derives a channel name from the host
 * key. With that name it fetches the channel's HTTP client config and registers the channel on
 * HostedApp.Instance. It then starts the app with a MessageHostAdapterService and the configured
 * heartbeat interval, subscribes a JobActionMessageHandler and registers as a JobActionMessage
 * publisher. Each step is awaited before the next begins.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job.Handlers;
using Torlador.Melbetro.Job.Messages;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SAAS.Core;
using Torlador.Melbetro.SAAS.Services;

namespace Torlador.Melbetro.SAAS.HostedServices
{
    [MyClass("SAAS平台消息订阅发布客户端程序能力集成", MyClassAttribute.ClassType.HostedService)]
    public class MessageHostHostedService : BackgroundService
    {
        public MessageHostHostedService()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Task.Run hands back an incomplete task at once, so the host's startup is not held up
            // by the synchronous lookups below; stoppingToken reaches only StartAsync.
            await Task.Run(async () =>
            {
                var clientAdapterService = ServicesContainer.GetService<IMessageClientAdapterService>();

                string baseChannelName = SysMonitor.GetHostKey();
                // For a host key "h1" the channel is "h1_for_msg"; this one name is used for the
                // config lookup, the channel registration, the subscription and the publisher
                // registration.
                string channelName = $"{baseChannelName}_for_msg";

                var msgClientConfig = clientAdapterService.GetMessageHttpClientConfig(channelName);

                int IntervalForHearting = msgClientConfig.IntervalForHearting;
                string ClientId = msgClientConfig.ClientId;
                string AuthorizationCode = msgClientConfig.AuthorizationCode;
                string ServerEndpoint = msgClientConfig.ServerEndpoint;
                string ClientCallbackUrl = msgClientConfig.ClientCallbackUrl;
                string AccessToken = msgClientConfig.AccessToken;

                // The channel has to be registered here before StartAsync and the
                // subscribe/publish calls, which name it by channelName.
                HostedApp.Instance.UseHttpApiClientMessageChannel(channelName,
                    ServerEndpoint,
                    ClientId, AuthorizationCode, ClientCallbackUrl, AccessToken);

                await HostedApp.Instance.StartAsync(
                    new MessageHostAdapterService(HostedApp.Instance.HostKey),
                    IntervalForHearting, stoppingToken);


                await HostedApp.Instance.AddMessageHandlerAndSubscribe(channelName,
                   new JobActionMessageHandler(HostedApp.Instance.HostKey));

                //对应消息发布者注册
                await HostedApp.Instance.PublisherRegister<JobActionMessage>(channelName);
            });
        }
    }
}
