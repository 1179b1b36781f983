using Torlador.Melbetro.Workflow;

namespace Torlador.Melbetro.Core.Workflow
{
    /// <summary>
    /// 状态解释器服务
    /// </summary>
    public interface IDynamicStateInterpreterService : IService
    {
        /// <summary>
        /// 获取状态解释器
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        IWfStateInterpreter GetStateInterpreter(Type entityType);
    }
}
