/*
 * Logging contract with an enable flag, keyed capture begin/cancel/commit (commit takes a sleep
 * value), and a per-request record of timings, payloads and client info.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Action;

/// <summary>
/// Api日志服务
/// </summary>
public interface IApiLogService : IService
{
    /// <summary>
    /// 是否允许
    /// </summary>
    bool IsEnable { get; set; }

    void BeginCapture(string? key = null);

    void CancelCapture(string? key = null);

    void CommitCapture(int sleep = 0, string? key = null);

    void LogRequest(string actionDescription, long requestTime, long responeTime, string reqData, string respData, IRequestClientInfo info);
}
