using System;
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Core;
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
        public override Torlador.Melbetro.Core.ServiceProxcy Proxcy
        {
            get
            {
                // Returns the default proxy value. The service runs in process with base(false).
                return default(Torlador.Melbetro.Core.ServiceProxcy);
            }
        }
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
            // The session is kept and reused for every log insert made by this service.
            DBSession = dBSession;
        }

        /// <summary>
        /// 添加状态进入日志。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="state"></param>
        public void AddStateEnterLog(object data, IWfState state)
        {
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = state.Code;
            slog.Text = state.Name;
            slog.Type = StateLogType.Enter;
            slog.LogTime = DateTime.Now.ToTimeStamp();
            slog.EntityType = data.GetType().FullName;
            // When data is both ActionEntityBase and IWfEntity, the IWfEntity check runs second,
            // so Key wins.
            if (data is ActionEntityBase)
            {
                slog.EntityId = ((ActionEntityBase)data).GetKey();
            }
            if (data is IWfEntity)
            {
                slog.EntityId = ((IWfEntity)data).Key;
            }
            // Marking the log as New makes SaveObject insert a fresh row for every transition.
            slog.SetState(Torlador.Melbetro.BizModel.ObjectStateType.New);

            // The insert is written straight to the session given to the constructor, not to the
            // IWfDataStorage session.
            MyType.GetType<WfStateLogModel>().SaveObject(DBSession, slog);
        }

        /// <summary>
        /// 添加状态执行日志。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="state"></param>
        public void AddStateExecuteLog(object data, IWfState state)
        {
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = state.Code;
            slog.Text = state.Name;
            slog.Type = StateLogType.Exectue;
            slog.LogTime = DateTime.Now.ToTimeStamp();
            slog.EntityType = data.GetType().FullName;
            if (data is ActionEntityBase)
            {
                slog.EntityId = ((ActionEntityBase)data).GetKey();
            }
            if (data is IWfEntity)
            {
                slog.EntityId = ((IWfEntity)data).Key;
            }
            slog.SetState(Torlador.Melbetro.BizModel.ObjectStateType.New);

            MyType.GetType<WfStateLogModel>().SaveObject(DBSession, slog);
        }

        /// <summary>
        /// 添加状态退出日志。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="state"></param>
        public void AddStateExitLog(object data, IWfState state)
        {
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = state.Code;
            slog.Text = state.Name;
            slog.Type = StateLogType.Exit;
            slog.LogTime = DateTime.Now.ToTimeStamp();
            slog.EntityType = data.GetType().FullName;
            if (data is ActionEntityBase)
            {
                slog.EntityId = ((ActionEntityBase)data).GetKey();
            }
            if (data is IWfEntity)
            {
                slog.EntityId = ((IWfEntity)data).Key;
            }
            slog.SetState(Torlador.Melbetro.BizModel.ObjectStateType.New);

            MyType.GetType<WfStateLogModel>().SaveObject(DBSession, slog);
        }
    }
}
