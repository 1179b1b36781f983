/*
 * Writes exception details to the console and decides, for each exception, whether the result asks
 * for a hang-up. ExecuteAsync runs on a thread-pool task and routes each ExceptionObject by its
 * OperationType. Throw only builds a result, every Hidden type goes to Hide, and the other types
 * go to Commit. Hide and Commit print the same line and differ only in the HangUp flag of the
 * result they build.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Exception
{
    public class ConsoleExceptionHandlerService : BaseService, IExceptionHandlerService
    {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return new Core.MonitorInfo(this);
        }
        /// <summary>
        /// Built from the class type, not the instance, so every instance reports the same key.
        /// </summary>
        public string Key => typeof(ConsoleExceptionHandlerService).TypeGuid().ToString();

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public bool IsEnable { get; set; } = true;

        public ConsoleExceptionHandlerService(ILogService logService)
            : base(logService,false)
        {
            Priority = 50;
        }

        public ExceptionHandleResult Hide(ExceptionObject exception)
        {
            // The trailing Environment.NewLine plus the newline from Console.WriteLine leave a
            // blank line after each entry. Code E01 with message disk full prints
            // 异常处理=>ERROR(CODE:E01):disk full, then an empty line.
            var log = string.Format("ERROR(CODE:{0}):{1}{2}", exception.Code, exception.Message, Environment.NewLine);
            Console.WriteLine("异常处理=>" + log.ToString());
            return new ExceptionHandleResult(false, exception);
        }

  

        public ExceptionHandleResult Commit(ExceptionObject exception)
        {
            var log = string.Format("ERROR(CODE:{0}):{1}{2}", exception.Code, exception.Message, Environment.NewLine);
            Console.WriteLine("异常处理=>" + log.ToString());
            // Commit returns HangUp true, and this flag is the only difference from Hide.
            return new ExceptionHandleResult(true, exception);
        }

   

        /// <summary>
        /// Nothing is printed here; the result carries HangUp true with the exception as its data.
        /// </summary>
        public ExceptionHandleResult Throw(ExceptionObject exception)
        {
            return new ExceptionHandleResult(true, exception);
        }

        /// <summary>
        /// Each element of args must be an ExceptionObject, because the foreach casts it and throws
        /// InvalidCastException otherwise. An empty args array just completes.
        /// </summary>
        public async Task<ExceptionHandleResult> ExecuteAsync(params object[] args)
        {
            return await Task.Run(() =>
            {
                foreach (ExceptionObject arg in args)
                {
                    // The results of Throw, Hide and Commit are discarded here; only their console
                    // output has an effect.
                    switch (arg.OperationType)
                    {
                        case OperationType.Throw:
                            Throw(arg);
                            break;
                        case OperationType.HiddenAndInfo:
                            Hide(arg);
                            break;
                        case OperationType.HiddenAndWarn:
                            Hide(arg);
                            break;
                        case OperationType.HiddenAndDebug:
                            Hide(arg);
                            break;
                        case OperationType.HiddenAndError:
                            Hide(arg);
                            break;
                        case OperationType.CommitAndInfo:
                            Commit(arg);
                            break;
                        case OperationType.CommitAndWarn:
                            Commit(arg);
                            break;
                        // Any value not listed, including CommitAndError, which a new
                        // ExceptionObject starts with, goes to Commit.
                        default:
                            Commit(arg);
                            break;
                    }
                }
                // The task always completes with HangUp false and no data, whatever the individual
                // exceptions asked for.
                return new ExceptionHandleResult(false, null);
            });
        }
    }
}
