using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Hook
{
    /// <summary>
    /// 日志钩子：把结果代码写入已注册的日志服务（ILogService）
    /// </summary>
    /// <typeparam name="T">结果代码枚举</typeparam>
    public class LogHook<T> where T : Enum
    {
        private readonly T _code;
        private readonly string[] _args;

        public LogHook(T code, params string[] args)
        {
            _code = code;
            _args = args ?? Array.Empty<string>();
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        public void Error()
        {
            var logger = GetLogger();
            if (logger == null)
            {
                return;
            }
            logger.BeginCapture("");
            logger.Error(_code, _args, DateTime.Now.ToLongTimeStamp(), LogSource.System);
            logger.CommitCapture();
        }

        /// <summary>
        /// 记录诊断信息
        /// </summary>
        public void Debug()
        {
            var logger = GetLogger();
            if (logger == null)
            {
                return;
            }
            logger.BeginCapture("");
            logger.Debug(_code, _args, DateTime.Now.ToLongTimeStamp(), LogSource.Operation);
            logger.CommitCapture();
        }

        private static ILogService? GetLogger()
        {
            return ServicesContainer.GetService<ILogService>();
        }
    }
}
