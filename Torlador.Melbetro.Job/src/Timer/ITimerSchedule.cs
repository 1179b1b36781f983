namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// The older core's timer plan that the DB scheduler (IJobs.cs, TimerJobModel, JobService) is written to, built with it
    /// for the System.Web layer (001), where it stands in place of 013's newer ITimerSchedule (sets of values, cron).
    /// One value a field: a negative Second/Minute/Hour/Day means every one, a Year/Month/Day of 0 is not set (every one);
    /// with IsWeek, Day is the day of the week (DayOfWeek, Sunday 0). IsInterval runs every Interval seconds. Time stamps are
    /// milliseconds; a StartTime/EndTime of 0 is no bound.
    /// </summary>
    public interface ITimerSchedule
    {
        long StartTime { get; }
        long EndTime { get; }
        bool IsInterval { get; }
        long Interval { get; }
        int Second { get; }
        int Minute { get; }
        int Hour { get; }
        int Day { get; }
        bool IsWeek { get; }
        int Month { get; }
        int Year { get; }

        /// <summary>
        /// 获取下次执行的时间戳（0：无后续执行时间点）
        /// </summary>
        long GetNextTime(long current);

        /// <summary>
        /// 获取时间权重值
        /// </summary>
        int GetWeight();
    }

    /// <summary>
    /// The older core's job object: the mark its scheduler's host, job and log models carry (013's newer IJob is another shape).
    /// </summary>
    public interface IJob
    {
    }
}
