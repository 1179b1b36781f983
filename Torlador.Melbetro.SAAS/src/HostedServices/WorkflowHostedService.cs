/*
 * Runs at host startup as a background task: it resolves the workflow client host service, starts
 * the shared hosted app with a workflow adapter keyed by its host key, then initializes the
 * workflow host.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.SAAS.Hosts;
using Torlador.Melbetro.SAAS.Services;
using Torlador.Melbetro.Workflow;

namespace Torlador.Melbetro.SAAS.HostedServices
{
    [MyClass("SAAS平台工作流客户端程序能力集成", MyClassAttribute.ClassType.Framework)]
    public class WorkflowHostedService : BackgroundService
    {
        public WorkflowHostedService()
        {
        }

        /// <summary>
        /// The app is started with the stopping token before InitialWorkflowHost runs; that second
        /// call receives no token.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            IWorkflowClientHostService _workflowHostService = ServicesContainer.GetService<IWorkflowClientHostService>();
            // A missing registration throws here, before HostedApp is started.
            if (_workflowHostService == null)
            {
                throw new Exception("Service IWorkflowClientHostService  Not Found");
            }

            //启动工作流客户端服务
            await HostedApp.Instance.StartAsync(new WorkflowHostAdapterService(HostedApp.Instance.HostKey), stoppingToken);

            //初始化工作流客户端服务
            await _workflowHostService.InitialWorkflowHost();
        }
    }
}
