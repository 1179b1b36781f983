using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow;

namespace Torlador.Melbetro.Hosts
{
    /// <summary>
    /// 工作流服务宿主
    /// </summary>
    public interface IWorkflowClientHostService : IService
    {
        /// <summary>
        /// 加载本地工作流模板
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        void LoadLocalTemplate<TData>() where TData : class, IWfData;
        /// <summary>
        /// 初始化工作流服务宿主
        /// </summary>
        /// <returns></returns>
        Task InitialWorkflowHost();
    }
}
