using Torlador.Melbetro.Factory;
namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// 异常处理器
    /// 通过定义不同异常处理器进行异常处理
    /// </summary>
    public interface IExceptionHandlerService : IExecutorFactoryInnerService<ExceptionHandleResult>
    {
        /// <summary>
        /// 隐藏异常
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        ExceptionHandleResult Hide(ExceptionObject exception);
        /// <summary>
        /// 提交异常
        /// </summary>
        /// <returns></returns>
        ExceptionHandleResult Commit(ExceptionObject exception);
        /// <summary>
        /// 抛出异常
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        ExceptionHandleResult Throw(ExceptionObject exception);
    }
}
