using System.Threading.Tasks;

namespace Torlador.Melbetro.Factory
{
    /// <summary>
    /// 执行器工厂内部服务接口
    /// </summary>
    public interface IExecutorFactoryInnerService<TResult> : IFactoryInnerService
    {

        /// <summary>
        /// 异步执行
        /// </summary>
        /// <param name="args">参数列表</param>
        /// <returns></returns>
        Task<TResult> ExecuteAsync(params object[] args);

    }
}
