/*
 * Starts the platform message client when the host starts. It resolves the message client host
 * service, then on a thread-pool task creates a message adapter for HostedApp's HostKey and
 * registers it in the service container. It then starts HostedApp with that adapter, subscribes
 * the job-action handler, registers as a publisher of job-action messages and finally initialises
 * the message host. Each step awaits the one before it, so this order is kept.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Job.Handlers;
using Torlador.Melbetro.Job.Messages;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SAAS.Hosts;
using Torlador.Melbetro.SAAS.Services;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.HostedServices
{
    using Exception = System.Exception;
	/// <summary>
	/// 集成一个（包含：一个Http通道）的消息客户端，为SAAS平台各子系统集成 消息订阅发布客户端程序能力。
	/// </summary>
	[MyClassAttribute("集成一个（包含：一个Http通道）的消息客户端，为SAAS平台各子系统集成 消息订阅发布客户端程序能力。", MyClassAttribute.ClassType.HostedService)]
	public class MessageHostWithHttpChannelHostedService : BackgroundService
	{
		public MessageHostWithHttpChannelHostedService()
		{
		}

		protected override async Task ExecuteAsync(CancellationToken stoppingToken)
		{
			// The service is resolved before any startup work, so a missing registration stops the
			// service before HostedApp is touched. The exception thrown below faults the
			// ExecuteAsync task.
			var adapterService = ServicesContainer.GetService<IMessageClientHostService>();
			if (adapterService == null)
			{
				throw new Exception("Service IMessageClientHostService  Not Found");
			}
			await Task.Run(async () =>
			{

				var hostAdapter = new MessageHostAdapterBySDKService(HostedApp.Instance.HostKey);
				// registered: the client host service gives its channel settings
				ServicesContainer.AddServices(hostAdapter);
				await HostedApp.Instance.StartAsync(hostAdapter, stoppingToken);
				// The subscription and the publisher registration both run after StartAsync has
				// completed on the adapter, and before the client host service initialises.
				await HostedApp.Instance.SubscribeAsync<JobActionMessageHandler>();
				await HostedApp.Instance.PublisherRegisterAsync<JobActionMessage>();
				await adapterService.InitialMessageHost();
			});
		}
	}
}
