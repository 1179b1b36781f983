namespace Torlador.Melbetro.Job
{
    ///<summary>
    ///任务项
    ///</summary>
    public interface ITimerJob : IJob
    {
        /// <summary>
        /// 指定的工作对象全称，通过 JobWorker 类的 GetTimerJob 方法传递进来，支持API外传。
        /// 在运行任务时，根据此类型名称，反射实例化类并调用其GetSchedule方法
        /// </summary>
        public string OwnerWorker { get; set; }
        /// <summary>
        /// 本地执行时的任务驱动类型
        /// </summary>
        public string ProviderType { get; set; }
        /// <summary>
        /// 调度类型
        /// </summary>
        ScheduleType ScheduleType { get; }
        /// <summary>
        /// 首次执行时间
        /// </summary>
        long StartTime { get; set; }
        /// <summary>
        /// 结束执行时间
        /// 为0则当达到允许的最大次数后截止，如永远执行的任务配置为0
        /// 为9223372036854775807则为永远执行
        /// 不为0则当达到截止时间
        /// </summary>
        long EndTime { get; set; }
        /// <summary>
        /// 间隔,正整数
        /// 在未设置为指定时间时间以此为准
        /// 指定天、时、分、秒时则为间隔
        /// </summary>
        long Interval { get; }
        /// <summary>
        /// 秒数
        /// </summary>
        string Second { get; }
        /// <summary>
        /// 分钟数
        /// </summary>
        string Minute { get; }
        /// <summary>
        /// 小时数
        /// </summary>
        string Hour { get; }
        /// <summary>
        /// 天数
        /// </summary>
        string Day { get; }
        /// <summary>
        /// 月数
        /// </summary>
        string Month { get; }
        /// <summary>
        /// 年数
        /// </summary>
        string Year { get; }
        /// <summary>
        /// 运行主机标识
        /// </summary>
        string RunHostId { get; set; }
        /// <summary>
        /// 运行主机IP
        /// </summary>
        string RunHostIp { get; }
        /// <summary>
        /// 主机类型
        /// </summary>
        RunHostType RunHostType { get; }

    }
}
