/*
 * Runs once as a background service to wire the workflow client into the SAAS host. It registers
 * the workflow SDK client in the container, then starts HostedApp with a workflow host adapter
 * built for the current host key. Last, it registers and initializes the workflow client host
 * service. ExecuteAsync returns after these steps, so the service does no ongoing work.
 */
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.SAAS.Hosts;
using Torlador.Melbetro.SAAS.SDKServices;
using Torlador.Melbetro.Workflow;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.HostedServices
{
    [MyClass("SAAS平台工作流客户端程序能力集成", MyClassAttribute.ClassType.HostedService, MyClassAttribute.UsingMode.Manual)]
    public class WorkflowHostHostedService : BackgroundService
    {
        public WorkflowHostHostedService() : base()
        {
        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var rsSdkService = new WorkflowSDKClientService();
            ServicesContainer.AddServices(rsSdkService);

            var adpServer = new WorkflowHostAdapterBySDKService(HostedApp.Instance.HostKey);
            await HostedApp.Instance.StartAsync(adpServer, stoppingToken);

            var workflowHostService = new WorkflowClientHostService();
            ServicesContainer.AddServices(workflowHostService);
            await workflowHostService.InitialWorkflowHost();
        }
    }
}
