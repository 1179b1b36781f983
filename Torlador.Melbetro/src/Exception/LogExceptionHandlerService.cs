/*
 * Writes exception records to the log through ILogService, one capture per record. Each entry
 * point opens a capture, writes a LogData built from the record's title, message and time, and
 * commits it. Commit and Hide map the record's operation type to a log level, and Throw always
 * logs at Error. None of them throw or ask for a hang-up. ExecuteAsync applies the same per-type
 * routing to a batch on a worker thread.
 */
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Exception;

/// <summary>
/// 异常日志记录服务提供程序
/// </summary>
public class LogExceptionHandlerService : BaseService, IExceptionHandlerService
{
    /// <summary>
    /// 监控信息
    /// </summary>
    public override Core.IMonitorInfo GetMonitorInfo()
    {
        return new Core.MonitorInfo(this);
    }
    /// <summary>
    /// 获取服务生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

    /// <summary>
    /// 获取服务键
    /// </summary>
    public string Key => typeof(LogExceptionHandlerService).TypeGuid().ToString();

    /// <summary>
    /// 获取或设置是否启用
    /// </summary>
    public bool IsEnable { get; set; }

    /// <summary>
    /// 创建异常日志记录服务实例
    /// </summary>
    public LogExceptionHandlerService() : base(false)
    {
        Priority = 100;
    }

    /// <summary>
    /// 提交异常
    /// </summary>
    /// <param name="exception">异常对象</param>
    public ExceptionHandleResult? Commit(ExceptionObject exception)
    {
        var service = GetService<ILogService>();
        // The capture wraps the single WriteLog call below and is committed right after it.
        service.BeginCapture("");
        var log = new LogData
        {
            Title = exception.Title,
            Content = exception.Message,
            HostIp = GetInternalIp(),
            LogTime = exception.ErrorTime,
            LogType = LogSource.System,
            Operator = User
        };

        // Only Commit types set a level here; for any other type, this method leaves LogLevel as
        // LogData initialised it.
        switch (exception.OperationType)
        {
            case OperationType.CommitAndInfo:
                log.LogLevel = LogLevel.Info;
                break;
            case OperationType.CommitAndWarn:
                log.LogLevel = LogLevel.Warn;
                break;
            case OperationType.CommitAndError:
                log.LogLevel = LogLevel.Error;
                break;
            default:
                break;
        }


        service.WriteLog(log);
        service.CommitCapture();

        // Returning null means ExceptionService never receives a hang-up request from this
        // handler.
        return null;

    }

    /// <summary>
    /// 隐藏异常
    /// </summary>
    /// <param name="exception">异常对象</param>
    public ExceptionHandleResult? Hide(ExceptionObject exception)
    {
        var service = GetService<ILogService>();
        service.BeginCapture("");
        var log = new LogData
        {
            Title = exception.Title,
            Content = exception.Message,
            HostIp = GetInternalIp(),
            LogTime = exception.ErrorTime,
            LogType = LogSource.System,
            Operator = User
        };

        // Debug is reachable only on this path; a non-Hidden type leaves the level unset by this
        // method.
        switch (exception.OperationType)
        {
            case OperationType.HiddenAndDebug:
                log.LogLevel = LogLevel.Debug;
                break;
            case OperationType.HiddenAndInfo:
                log.LogLevel = LogLevel.Info;
                break;
            case OperationType.HiddenAndWarn:
                log.LogLevel = LogLevel.Warn;
                break;
            case OperationType.HiddenAndError:
                log.LogLevel = LogLevel.Error;
                break;
            default:
                break;
        }

        service.WriteLog(log);
        service.CommitCapture();
        return null;
    }

    /// <summary>
    /// 抛出异常
    /// </summary>
    /// <param name="exception">异常对象</param>
    public ExceptionHandleResult? Throw(ExceptionObject exception)
    {
        var service = GetService<ILogService>();
        service.BeginCapture("");
        // Logs at Error and returns; it does not raise an exception itself.
        var log = new LogData
        {
            Title = exception.Title,
            Content = exception.Message,
            HostIp = GetInternalIp(),
            LogTime = exception.ErrorTime,
            LogType = LogSource.System,
            Operator = User,
            LogLevel = LogLevel.Error,
        };
        service.WriteLog(log);
        service.CommitCapture();
        return null;
    }

    /// <summary>
    /// 异步执行异常处理逻辑
    /// </summary>
    /// <param name="args">执行参数</param>
    public async Task<ExceptionHandleResult?> ExecuteAsync(params object[] args)
    {
        // Runs on a thread-pool thread. The foreach casts each element of args to ExceptionObject,
        // so an element of any other type throws InvalidCastException and faults the task.
        return await Task.Run(() =>
        {
            var list = args;
            foreach (ExceptionObject exception in list)
            {
                // Uses the same routing as ExceptionService.HandleAsync: Throw to Throw, Hidden
                // types to Hide, everything else to Commit.
                switch (exception.OperationType)
                {
                    case OperationType.Throw:
                        Throw(exception);
                        continue;
                    case OperationType.HiddenAndInfo:
                        Hide(exception);
                        continue;
                    case OperationType.HiddenAndWarn:
                        Hide(exception);
                        continue;
                    case OperationType.HiddenAndDebug:
                        Hide(exception);
                        continue;
                    case OperationType.HiddenAndError:
                        Hide(exception);
                        continue;
                    case OperationType.CommitAndInfo:
                        Commit(exception);
                        continue;
                    case OperationType.CommitAndWarn:
                        Commit(exception);
                        continue;
                    default:
                        Commit(exception);
                        break;
                }
            }
            // The per-record results are ignored, and the outcome is always no hang-up with no
            // data.
            return new ExceptionHandleResult(false, null);
        });
    }

}
