/*
 * Deletes rows from the error, warn, info, debug, SQL and API log tables through the base
 * service's DeleteObjects, using the injected database session. Each log type has two entry
 * points: one removes rows created strictly before a given time, and the other takes a filter
 * built by the caller. Both pass the limit through unchanged, write an info record of the outcome
 * via LogInfo, and return the count that DeleteObjects reported.
 */
using System;
using System.Linq.Expressions;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Logger.Core;
using Torlador.Melbetro.Logger.Models;

namespace Torlador.Melbetro.Logger.Services;

public class LogDeleteService : BizBaseService, ILogDeleteService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;

    protected override IDBSession DbSession { get; }

    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

    /// <summary>
    /// Stores the injected session in the DbSession override declared by the base service. The
    /// false argument is passed to the base constructor as is.
    /// </summary>
    public LogDeleteService(IDBSession DbSession) : base(false)
    {
        this.DbSession = DbSession;
    }
    
    public int DeleteErrorLogs(DateTime beforeDateTime,int limit)
    {
        // The comparison is strict, so a row whose CreateTime equals beforeDateTime is kept.
        var deleted = DeleteObjects<ErrorLog>(p=>p.CreateTime<beforeDateTime, limit);
        // The logged text keeps only the date part. A cutoff at 18:00 is recorded as that day
        // alone, even though rows from earlier that day were also removed.
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Error", deleted.ToString());
        return deleted;
    }

    public int DeleteErrorLogs(Expression<Func<ErrorLog, bool>> where, int limit)
    {
        // The filter is forwarded as given. The log entry cannot describe it, so it records a
        // fixed label instead of the condition.
        var deleted = DeleteObjects<ErrorLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Error" , deleted.ToString());
        return deleted;
    }

    public int DeleteWarnLogs(DateTime beforeDateTime, int limit)
    {
        var deleted = DeleteObjects<WarnLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Warn", deleted.ToString());
        return deleted;
    }

    public int DeleteWarnLogs(Expression<Func<WarnLog, bool>> where, int limit)
    {
        var deleted = DeleteObjects<WarnLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Warn", deleted.ToString());
        return deleted;
    }

    public int DeleteInfoLogs(DateTime beforeDateTime, int limit)
    {
        var deleted = DeleteObjects<InfoLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Info", deleted.ToString());
        return deleted;
    }

    public int DeleteInfoLogs(Expression<Func<InfoLog, bool>> where, int limit)
    {
        var deleted = DeleteObjects<InfoLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Info", deleted.ToString());
        return deleted;
    }
    
    public int DeleteDebugLogs(DateTime beforeDateTime, int limit)
    {
        var deleted = DeleteObjects<DebugLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Debug", deleted.ToString());
        return deleted;
    }

    public int DeleteDebugLogs(Expression<Func<DebugLog, bool>> where, int limit)
    {
        var deleted = DeleteObjects<DebugLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Debug", deleted.ToString());
        return deleted;    
    }
    
    public int DeleteDbSqlLogs(DateTime beforeDateTime, int limit)
    {
        var deleted = DeleteObjects<DbSqlLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "DbSql", deleted.ToString());
        return deleted;
    }

    public int DeleteDbSqlLogs(Expression<Func<DbSqlLog, bool>> where, int limit)
    {
        var deleted = DeleteObjects<DbSqlLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "DbSql", deleted.ToString());
        return deleted;
    }

    public int DeleteApiLogs(DateTime beforeDateTime, int limit)
    {
        var deleted = DeleteObjects<ApiLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Api", deleted.ToString());
        return deleted;    
    }

    /// <summary>
    /// Only this overload defaults limit to 0, so callers can omit it; the value still goes to
    /// DeleteObjects unchanged.
    /// </summary>
    public int DeleteApiLogs(Expression<Func<ApiLog, bool>> where, int limit = 0)
    {
        var deleted = DeleteObjects<ApiLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Api", deleted.ToString());
        return deleted;    
    }
}
