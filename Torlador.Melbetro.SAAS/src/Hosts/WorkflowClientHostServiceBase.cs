/*
 * Abstract singleton base for workflow client host services. Subclasses implement
 * InitialWorkflowHost, and template loading is handed to HostedApp, so no workflow state is held
 * on this object.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Workflow;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// 工作流Client服务主机服务基础类型
    /// </summary>
    public abstract class WorkflowClientHostServiceBase : BaseService, IWorkflowClientHostService
    {
        /// <summary>
        /// 异步初始化工作流主机
        /// </summary>
        public abstract Task InitialWorkflowHost();

        /// <summary>
        /// 服务生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkflowClientHostServiceBase() : base(false)
        {
        }

        #region IWorkflowClientHostService




        /// <summary>
        /// 加载模板
        /// </summary>
        /// <typeparam name="TData">流程数据模型类型</typeparam>
        public void LoadLocalTemplate<TData>() where TData : class, IWfData
        {
            // This is a static call on HostedApp, not a call through Instance. Which local
            // template is loaded depends on the data type TData.
            HostedApp.LoadLocalTemplate<TData>();
        }



        #endregion
    }

}
