namespace Torlador.Melbetro.Workflow;
using Torlador.Melbetro.Core;

/// <summary>
/// Records the three state phases separately, one method each for enter, exit and execute. Each
/// call takes the workflow entity and the log data for that phase.
/// </summary>
public interface IWfStateLogger : IService
{
    /// <summary>
    /// 添加进入状态的日志
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="data"></param>
    void AddStateEnterLog(IWfEntity entity, ILogData data);

    /// <summary>
    /// 添加退出状态的日志
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="data"></param>
    void AddStateExitLog(IWfEntity entity, ILogData data);

    /// <summary>
    /// 添加执行的日志
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="data"></param>
    void AddStateExecuteLog(IWfEntity entity, ILogData data);
}
