using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 调用执行体
    /// </summary>
    /// <param name="logger"></param>
    /// <returns></returns>
    public delegate object? InvokeInLogHandler(ILogService logger);
}
