/*
 * Pairs a timer job with the action to take on it and a free-text description of that action.
 */
namespace Torlador.Melbetro.Job.Entities
{
    public class JobAction : IJobAction
    {
        /// <summary>
        /// 执行动作的任务
        /// </summary>
        public ITimerJob Job { get; set; }

        /// <summary>
        /// 执行动作
        /// </summary>
        public JobActionType Action { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        public string Descripiton { get; set; } = "";

        /// <summary>
        /// The description passed here replaces the empty default, so a null argument leaves the
        /// property null.
        /// </summary>
        public JobAction(ITimerJob Job, JobActionType action, string description)
        {
            this.Job = Job;
            this.Action = action;
            this.Descripiton = description;
        }
    }
}
