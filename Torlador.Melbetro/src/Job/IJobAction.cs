namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务调度实例动作对象，用于方法服务端通客户端通知
    /// </summary>
    public interface IJobAction
    {
        /// <summary>
        /// 任务对象
        /// </summary>
        ITimerJob Job { get; set; }
        /// <summary>
        /// 动作标识
        /// </summary>
        JobActionType Action { get; set; }
        /// <summary>
        /// 消息描述
        /// </summary>
        string Descripiton { get; set; }
    }
}
