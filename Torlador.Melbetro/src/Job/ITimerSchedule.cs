namespace Torlador.Melbetro.Job
{
    ///<summary>
    ///时间驱动表
    ///</summary>
    public interface ITimerSchedule
    {
        /// <summary>
        /// 起始时间
        /// 如果设置为其他，则以此最为起始执行时间
        /// 15位时间戳，精确到秒
        /// </summary>
        long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// 15位时间戳，精确到秒
        /// </summary>
        long EndTime { get; set; }
        /// <summary>
        /// 是仅执行一次
        /// </summary>
        bool IsOnce { get; }

        /// <summary>
        /// 任务调度类型
        /// </summary>
        ScheduleType Type { get; }

        /// <summary>
        /// 是否为间隔时间调度
        /// Interval大于0时为间隔调度
        /// 否则为具体时间计划调度
        /// </summary> 
        bool IsInterval { get; }
        /// <summary>
        /// 1 间隔时间，单位为 秒
        /// </summary> 
        public long Interval { get; }
        /// <summary>
        /// 2 执行任务的秒计划,为0时写入值为 *
        /// </summary>    
        public int[] Seconds { get; }
        /// <summary>
        /// 4 执行任务的分计划,为0时写入值为 *
        /// </summary>    
        public int[] Minutes { get; }
        /// <summary>
        /// 8 执行任务的时计划,为0时写入值为 *
        /// </summary>    
        public int[] Hours { get; }
        /// <summary>
        /// 1 执行任务的天计划,为0时写入值为 *
        /// </summary>    
        public int[] Days { get; }
        /// <summary>
        /// 执行时间对应的星期几
        /// </summary>
        public DayOfWeek[] DaysOfWeek { get; }
        /// <summary>
        /// 是否为仅周末执行,等同于DaysOfWeek为周末数组
        /// </summary>
        public bool IsWeekDay { get; }
        /// <summary>
        /// 是否不为空，即时间字段至少有一个被设置
        /// </summary>
        public bool IsDay { get; }
        /// <summary>
        /// 执行任务的月计划,为0时写入值为 *
        /// </summary>    
        public int[] Months { get; }
        /// <summary>
        /// 执行任务的年计划,为0时写入值为 *
        /// </summary>    
        public int[] Years { get; }
        /// <summary>
        /// 计划是否完全为空
        /// </summary>
        bool IsEmpty { get; }
        /// <summary>
        /// 获取后续10次执行的时间点
        /// </summary>
        /// <param name="current">指定起始时间</param>
        /// <param name="count">获取的个数</param>
        /// <returns></returns>
        long[] GetNextTimeList(long current, int count);
        /// <summary>
        /// 获取下次执行的时间戳
        /// </summary>
        /// <param name="current">指定时间</param>
        /// <returns>返回0则说明此计划无后续执行时间点</returns>
        long GetNextTime(long current);
        /// <summary>
        /// 获取下次执行的时间戳
        /// </summary>
        /// <returns>返回0则说明此计划无后续执行时间点</returns>
        long GetNextTime();
        /// <summary>
        /// 获取时间权重值
        /// </summary>
        /// <returns></returns>
        long GetWeight();
    }
}
