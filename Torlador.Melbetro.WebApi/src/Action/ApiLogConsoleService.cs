/*
 * Writes API request logs to the console.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Action;

/// <summary>
/// Api日志电脑输出服务
/// </summary>
public class ApiLogConsoleService : BaseService, IApiLogService
{
    /// <summary>
    /// Declares a Single life scope.
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    /// <summary>
    /// 是否允许
    /// </summary>
    public bool IsEnable { get; set; } = true;

    public ApiLogConsoleService() : base(false)
    {
    }

    public void LogRequest(string actionDescription, long requestTime, long responeTime, string reqData, string respData, IRequestClientInfo info)
    {
        // Prints the request time and action description, then the request and response payloads.
        // The capture methods do nothing, so every call prints at once.
        Console.WriteLine("{0}:>>>{1}<<<", requestTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss fff"), actionDescription);

        Console.WriteLine("==>请求数据：{0}", reqData);
        Console.WriteLine("==>响应数据：{0}", respData);
        // Prints the response time and the raw difference of the two values. For example, 1000 and
        // 1250 print 250.
        Console.WriteLine("{0}:耗时 {1} 毫秒", responeTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss fff"), (responeTime - requestTime));
    }

    public void BeginCapture(string? key = null) { }

    public void CancelCapture(string? key = null) { }

    public void CommitCapture(int sleep = 0, string? key = null) { }

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        return null;
    }
}
