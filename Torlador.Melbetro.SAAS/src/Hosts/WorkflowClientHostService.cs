/*
 * A singleton workflow client host service that adds no logic of its own: template loading is
 * forwarded to the static HostedApp.LoadLocalTemplate, and InitialWorkflowHost does nothing.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.SAAS.SDKServices;
using Torlador.Melbetro.Workflow;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// 工作流客户端的SAAS主机功能
    /// </summary>
    public class WorkflowClientHostService : BaseService, IWorkflowClientHostService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public WorkflowClientHostService() : base(false)
        {
        }
        public override IMonitorInfo GetMonitorInfo() => null;
        public void LoadLocalTemplate<TData>() where TData : class, IWfData
        {
            HostedApp.LoadLocalTemplate<TData>();
        }
        public Task InitialWorkflowHost()
        {
           // Completes at once, so the hosted service's final await returns immediately.
           return Task.CompletedTask;
        }
    }

}
