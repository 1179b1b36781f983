/*
 * Supplies state interpreters on request through a transient service, which HostedApp.StartAsync
 * registers in the services container next to the adapter service.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Core.Workflow;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Services
{
    /// <summary>
    /// 动态状态解释器服务。
    /// </summary>
    internal class DynamicStateInterpreterService : BaseService,IDynamicStateInterpreterService
    {
        /// <summary>
        /// 服务生命周期。
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Transient; } }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        /// <summary>
        /// 初始化。
        /// </summary>
        public DynamicStateInterpreterService() : base(false)
        {
        }

        /// <summary>
        /// 获取动态状态解释器
        /// </summary>
        /// <param name="entityType">实体类型</param>
        /// <returns></returns>
        public IWfStateInterpreter GetStateInterpreter(Type entityType)
        {
            // Each call returns a new, empty interpreter, so states or paths added to one caller's
            // interpreter are never seen by another caller.
            return new WfStateInterpreter();
        }
    }
}
