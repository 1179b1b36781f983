using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Logger.Core
{
    /// <summary>
    /// 日志删除服务：删除指定时间之前的日志，每次最多删除limit条，返回删除的条数
    /// </summary>
    public interface ILogDeleteService : IService
    {
        int DeleteErrorLogs(DateTime beforeDateTime, int limit);

        int DeleteWarnLogs(DateTime beforeDateTime, int limit);

        int DeleteInfoLogs(DateTime beforeDateTime, int limit);

        int DeleteDebugLogs(DateTime beforeDateTime, int limit);

        int DeleteDbSqlLogs(DateTime beforeDateTime, int limit);

        int DeleteApiLogs(DateTime beforeDateTime, int limit);
    }
}
