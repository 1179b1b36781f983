/*
 * Attaches the program to the platform's scheduled-job system when the host starts. It first
 * starts the shared HostedApp with a job adapter bound to HostedApp's HostKey, then has the
 * injected job client host service set up its job host.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS.Hosts;
using Torlador.Melbetro.SAAS.Services;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.HostedServices
{
	/// <summary>
    /// SAAS平台子系统集成定时任务客户端程序宿主服务
	/// </summary>
	[MyClassAttribute("SAAS平台定时任务客户端程序能力集成", MyClassAttribute.ClassType.HostedService)]
	public class JobHostHostedService : BackgroundService
	{
		private IJobClientHostService _jobHostService;
		public JobHostHostedService(IJobClientHostService jobHostService)
		{
			_jobHostService = jobHostService;
		}
	   protected override async Task ExecuteAsync(CancellationToken stoppingToken)
		{
			// Task.Run moves the whole sequence onto the thread pool, so host startup is not held
			// up while it runs. The awaits fix the order: HostedApp must finish starting before
			// InitialJobHost is called.
			await Task.Run(async () =>
			{
				await HostedApp.Instance.StartAsync(new JobHostAdapterBySDKService(HostedApp.Instance.HostKey), stoppingToken);
				await _jobHostService.InitialJobHost();
			});
		}
	}
}
