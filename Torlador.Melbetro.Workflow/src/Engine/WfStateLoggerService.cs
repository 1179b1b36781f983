/*
 * Turns each workflow state transition into a WfStateLogModel and writes it to the console. Each
 * of the three methods fills the same fields and differs only in the log Type. That Type picks the
 * verb in the printed sentence: "to", "in" or "from". Unlike the database logger, it needs no
 * session, and its constructor takes no arguments.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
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
        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope
        {
            get
            {
                // Returns the enum's default value, the same scope the database logger reports.
                return default(Torlador.Melbetro.Core.ServiceLifeScope);
            }
        }

        public override Torlador.Melbetro.Core.IMonitorInfo GetMonitorInfo() => new Torlador.Melbetro.Core.MonitorInfo(this);

        /// <summary>
        /// 添加状态进入日志。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="data"></param>
        public void AddStateEnterLog(IWfEntity entity, ILogData data)
        {
            // A null entity or null data throws a NullReferenceException while the fields are
            // filled, before anything is printed.
            WfStateLogModel slog = new WfStateLogModel();
            slog.Code = data.StateCode;
            slog.Text = data.StateText;
            slog.Type = StateLogType.Enter;
            // LogTime is filled in but never reaches the console, because ToString stamps its own
            // time.
            slog.LogTime = DateTime.Now.ToLongTimeStamp();
            // This is the runtime type's namespace-qualified name, so a subclass entity logs under
            // its own name.
            slog.EntityType = entity.GetType().FullName;
            slog.EntityId = entity.Key;
            // Prints through WfStateLogModel.ToString, so the time shown is when the line is
            // printed. Nothing is stored.
            Console.WriteLine(slog.ToString());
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
            slog.Type = StateLogType.Exectue;
            slog.LogTime = DateTime.Now.ToLongTimeStamp();
            slog.EntityType = entity.GetType().FullName;
            slog.EntityId = entity.Key;
            // Exectue is lowercased by ToString, giving "state exectue in Text(Code)".
            Console.WriteLine(slog.ToString());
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
            slog.Type = StateLogType.Exit;
            slog.LogTime = DateTime.Now.ToLongTimeStamp();
            slog.EntityType = entity.GetType().FullName;
            slog.EntityId = entity.Key;
            // Exit prints as "state exit from Text(Code)".
            Console.WriteLine(slog.ToString());
        }

        /// <summary>
        /// 初始化工作流状态日志服务。
        /// </summary>
        public WfStateLoggerService() : base(false)
        { }
    }
}
