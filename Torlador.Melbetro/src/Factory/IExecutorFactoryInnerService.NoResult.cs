/*
 * Contract for inner services that an executor factory runs with untyped arguments.
 */
namespace Torlador.Melbetro.Factory
{
    public interface IExecutorFactoryInnerService
        : IFactoryInnerService
    {
        /// <summary>
        /// 执行
        /// </summary>
        Task ExecuteAsync(params object?[] args);
    }
}
