using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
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
	/// <summary>
	/// 集成一个（包含：一个Http通道）的消息客户端，为SAAS平台各子系统集成 消息订阅发布客户端程序能力。
	/// </summary>
	[MyClassAttribute("集成一个（包含：一个Http通道）的消息客户端，为SAAS平台各子系统集成 消息订阅发布客户端程序能力。", MyClassAttribute.ClassType.CompanyDefine)]
	public class MessageHostWithHttpChannelHostedService : BackgroundService
	{
		public MessageHostWithHttpChannelHostedService()
		{
		}

		protected override async Task ExecuteAsync(CancellationToken stoppingToken)
		{
			var adapterService = ServicesContainer.GetService<IMessageClientHostService>();
			if (adapterService == null)
			{
				throw new Exception("Service IMessageClientHostService  Not Found");
			}
			await Task.Run(async () =>
			{
				var clientConfig = adapterService.GetMessageHttpClientConfig();
				var _channeName = clientConfig.ChannelName;
				var _clientId = clientConfig.ClientId;
				var _authorizationCode = clientConfig.AuthorizationCode;
				var _serverEndpoint = clientConfig.ServerEndpoint;
				var _clientCallbackUrl = clientConfig.ClientCallbackUrl;
				var _accessToken = clientConfig.AccessToken;

				HostedApp.Instance.UseHttpApiClientMessageChannel(_channeName,
					_serverEndpoint,
					_clientId,
					_authorizationCode,
					_clientCallbackUrl,
					_accessToken);

				await HostedApp.Instance.StartAsync(_channeName,
					 new MessageHostAdapterBySDKService(HostedApp.Instance.HostKey),
					 stoppingToken);
				await HostedApp.Instance.Subscribe<JobActionMessageHandler>(_channeName);
				await HostedApp.Instance.PublisherRegister<JobActionMessage>(_channeName);
				await adapterService.InitialMessageHost();
			});
		}
	}
}
