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

    public LogDeleteService(IDBSession DbSession) : base(false)
    {
        this.DbSession = DbSession;
    }
    
    public int DeleteErrorLogs(DateTime beforeDateTime,int limit)
    {
        var i = DeleteObjects<ErrorLog>(p=>p.CreateTime<beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Error", i.ToString());
        return i;
    }

    public int DeleteErrorLogs(Expression<Func<ErrorLog, bool>> where, int limit)
    {
        var i = DeleteObjects<ErrorLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Error" , i.ToString());
        return i;
    }

    public int DeleteWarnLogs(DateTime beforeDateTime, int limit)
    {
        var i = DeleteObjects<WarnLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Warn", i.ToString());
        return i;
    }

    public int DeleteWarnLogs(Expression<Func<WarnLog, bool>> where, int limit)
    {
        var i = DeleteObjects<WarnLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Warn", i.ToString());
        return i;
    }

    public int DeleteInfoLogs(DateTime beforeDateTime, int limit)
    {
        var i = DeleteObjects<InfoLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Info", i.ToString());
        return i;
    }

    public int DeleteInfoLogs(Expression<Func<InfoLog, bool>> where, int limit)
    {
        var i = DeleteObjects<InfoLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Info", i.ToString());
        return i;
    }
    
    public int DeleteDebugLogs(DateTime beforeDateTime, int limit)
    {
        var i = DeleteObjects<DebugLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Debug", i.ToString());
        return i;
    }

    public int DeleteDebugLogs(Expression<Func<DebugLog, bool>> where, int limit)
    {
        var i = DeleteObjects<DebugLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Debug", i.ToString());
        return i;    
    }
    
    public int DeleteDbSqlLogs(DateTime beforeDateTime, int limit)
    {
        var i = DeleteObjects<DbSqlLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "DbSql", i.ToString());
        return i;
    }

    public int DeleteDbSqlLogs(Expression<Func<DbSqlLog, bool>> where, int limit)
    {
        var i = DeleteObjects<DbSqlLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "DbSql", i.ToString());
        return i;
    }

    public int DeleteApiLogs(DateTime beforeDateTime, int limit)
    {
        var i = DeleteObjects<ApiLog>(p => p.CreateTime < beforeDateTime, limit);
        LogInfo(ResultCode.LogDelete,beforeDateTime.ToString("yyyy-MM-dd") + "之前", "Api", i.ToString());
        return i;    
    }

    public int DeleteApiLogs(Expression<Func<ApiLog, bool>> where, int limit = 0)
    {
        var i = DeleteObjects<ApiLog>(where, limit);
        LogInfo(ResultCode.LogDelete,"按指定条件", "Api", i.ToString());
        return i;    
    }
}
