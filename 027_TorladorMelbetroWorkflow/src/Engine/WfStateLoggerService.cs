using System;
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Model;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Engine
{
    /// <summary>
    /// 工作流状态日志服务。
    /// </summary>
    public class WfStateLoggerService : Torlador.Melbetro.Core.BaseService, IWfStateLogger
    {
        /// <summary>
        /// 服务进程代理。
        /// </summary>
        public override Torlador.Melbetro.Core.ServiceProxcy Proxcy
        {
            get
            {
                return default(Torlador.Melbetro.Core.ServiceProxcy);
            }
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
            // If data implements both interfaces, the IWfEntity Key overwrites GetKey.
            if (data is ActionEntityBase)
            {
                slog.EntityId = ((ActionEntityBase)data).GetKey();
            }
            if (data is IWfEntity)
            {
                slog.EntityId = ((IWfEntity)data).Key;
            }
            // Prints through WfStateLogModel.ToString, so the time shown is when the line is
            // printed. Nothing is stored.
            Console.WriteLine(slog.ToString());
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
            Console.WriteLine(slog.ToString());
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
            Console.WriteLine(slog.ToString());
        }

        /// <summary>
        /// 初始化工作流状态日志服务。
        /// </summary>
        public WfStateLoggerService() : base(false)
        { }
    }
}
