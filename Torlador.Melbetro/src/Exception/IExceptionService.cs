using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Exception
{
    /// <summary>
    /// 异常服务
    /// </summary>
    public interface IExceptionService : IServicesFactory<IExceptionHandlerService>
    {
        /// <summary>
        /// 提交异常
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        string Submit<T>(T code, params string[] args) where T : System.Enum;
        /// <summary>
        /// 提交异常
        /// </summary>
        /// <param name="code"></param>
        /// <param name="opType">操作类型</param>
        /// <param name="args"></param>
        /// <returns></returns>
        string Submit<T>(T code, OperationType opType, params string[] args) where T : System.Enum;
        /// <summary>
        /// 提交异常
        /// </summary>
        /// <param name="code"></param>
        /// <param name="opType"></param>
        /// <param name="sourceType"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        string Submit<T>(T code, OperationType opType, LogSource sourceType, params string[] args) where T : System.Enum;
        /// <summary>
        /// 是否存在异常
        /// </summary>
        /// <returns></returns>
        bool HasExceptions();
        /// <summary>
        /// 获取系统的异常对象数组
        /// </summary>
        /// <param name="remove">是否获取完成后从异常对象队列中移除</param>
        /// <returns></returns>
        ExceptionObject[] GetExceptions(bool remove = false);
        /// <summary>
        /// 清除异常对象
        /// </summary>
        /// <param name="exceptions">异常列表</param>
        void ClearExceptions(ExceptionObject[] exceptions);
        /// <summary>
        /// 清除全部异常
        /// </summary>
        void ClearAllExceptions();

        #region HandleAsync
        /// <summary>
        /// 执行全部异常处理对象进行异常处理
        /// </summary>
        /// <returns></returns>
        Task<ExceptionHandleResult> HandleAsync();
        #endregion
        #region 自定义异常处理
        /// <summary>
        /// 执行指定处理器进行异常处理
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        Task<ExceptionHandleResult> HandleAsync(ExceptionHandleDelegate handler);
        #endregion
    }
}
