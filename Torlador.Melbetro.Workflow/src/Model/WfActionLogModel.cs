using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Workflow.Model
{
    /// <summary>
    /// Action日志记录模型。
    /// </summary>
    [TableAttribute("Action执行日志", "wf_action_log", "id")]
    public class WfActionLogModel : WfModelBase
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public WfActionLogModel()
        { }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="log"></param>
        public WfActionLogModel(string actionName, long start, long end, string log)
        {
            // ActionName and Log have private setters and are set only through this constructor.
            ActionName = actionName;
            StartTime = start;
            EndTime = end;
            this.Log = log;
        }
        /// <summary>
        /// Action名称。
        /// </summary>
        public string ActionName { get; private set; }

        /// <summary>
        /// 执行开始时间戳。
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 执行结束时间戳。
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 执行日志。
        /// </summary>
        public string Log { get; private set; }
    }
}
