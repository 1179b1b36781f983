/*
 * Writes workflow state transitions to the database as WfStateLogModel rows through the IDBSession
 * given to the constructor. The enter, execute and exit methods build the same record: state code
 * and text from the log data, the current time, and the entity's full type name and key. Only the
 * StateLogType value differs between them. Each call saves its own new row at once, and nothing
 * here catches exceptions, so a failed save reaches the caller.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Model;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Engine
{
    /// <summary>
    /// 工作流状态日志服务。
    /// </summary>
    public class WfStateDbLoggerService : Torlador.Melbetro.Core.BaseService, IWfStateLogger
    {
        /// <summary>
        /// 服务进程代理。
        /// </summary>
        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope
        {
            get
            {
                // Returns the default scope (one instance). The service runs in process with base(false).
                return default(Torlador.Melbetro.Core.ServiceLifeScope);
            }
        }

        /// <summary>
        /// Each call builds a new MonitorInfo around this service instance.
        /// </summary>
        public override Torlador.Melbetro.Core.IMonitorInfo GetMonitorInfo() => new Torlador.Melbetro.Core.MonitorInfo(this);
        /// <summary>
        /// 数据库会话对象。
        /// </summary>
        public IDBSession DBSession { get; private set; }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="dBSession"></param>
        public WfStateDbLoggerService(IDBSession dBSession) : base(false)
        {
            // Every log method reads this session, so it must be set before any log is added.
            DBSession = dBSession;
        }

        /// <summary>
        /// 添加状态进入日志。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="data"></param>
        public void AddStateEnterLog(IWfEntity entity, ILogData data)
        {
            // A new model is built on each call, so no record is shared between calls.
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = data.StateCode;
            slog.Text = data.StateText;
            slog.Type = StateLogType.Enter;
            // The time is taken when the record is built, not when it is saved.
            slog.LogTime = DateTime.Now.ToLongTimeStamp();
            // The full type name includes the namespace, which separates entities that share a
            // short class name.
            slog.EntityType = entity.GetType().FullName;
            slog.EntityId = entity.Key;
            // The New object state is set on each fresh record before it is passed to SaveObject.
            slog.SetState(Torlador.Melbetro.ORM.BizModel.ObjectStateType.New);

            // The session from the constructor is passed in, and the second argument is given as
            // null.
            MyType.GetType<WfStateLogModel>().SaveObject(DBSession, null, slog);
        }

        /// <summary>
        /// 添加状态执行日志。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="data"></param>
        public void AddStateExecuteLog(IWfEntity entity, ILogData data)
        {
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = data.StateCode;
            slog.Text = data.StateText;
            // Exectue is the enum member's own spelling; it marks a log written while the entity
            // stays in a state.
            slog.Type = StateLogType.Exectue;
            slog.LogTime = DateTime.Now.ToLongTimeStamp();
            slog.EntityType = entity.GetType().FullName;
            slog.EntityId = entity.Key;
            slog.SetState(Torlador.Melbetro.ORM.BizModel.ObjectStateType.New);

            MyType.GetType<WfStateLogModel>().SaveObject(DBSession, null, slog);
        }

        /// <summary>
        /// 添加状态退出日志。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="data"></param>
        public void AddStateExitLog(IWfEntity entity, ILogData data)
        {
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = data.StateCode;
            slog.Text = data.StateText;
            // Exit is the only value that differs from the other two methods.
            slog.Type = StateLogType.Exit;
            slog.LogTime = DateTime.Now.ToLongTimeStamp();
            slog.EntityType = entity.GetType().FullName;
            slog.EntityId = entity.Key;
            slog.SetState(Torlador.Melbetro.ORM.BizModel.ObjectStateType.New);

            MyType.GetType<WfStateLogModel>().SaveObject(DBSession, null, slog);
        }
    }
}
