using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Job.Entities
{
    /// <summary>
    /// Job任务
    /// </summary>
    public class TimerJob : ITimerJob
    {
        /// <summary>
        /// 是否限定主机
        /// </summary>
        public bool IsHostFixed { get; set; }
        /// <summary>
        /// 0:自动指派
        /// </summary>
        public string RunHostId { get; set; }

        public RunHostType RunHostType { get; set; }


        public long HostExpireAt { get; set; }
        /// <summary>
        /// 计划执行次数
        /// </summary>
        public int ExecuteCount { get; set; }
        /// <summary>
        /// 最后执行结果
        /// </summary>
        public string LastResult { get; set; }
        /// <summary>
        /// 最后执行状态
        /// </summary>
        public ProcessStatus ResultStatus { get; set; }
        /// <summary>
        /// 任务内容类型
        /// </summary>
        public string ContentType { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 禁用标志(Job暂停)
        /// </summary>
        public bool Disabled { get; set; }
        /// <summary>
        /// 主机手工关闭任务，该Job不可被唤醒
        /// </summary>
        public bool ManualEnabled { get; set; }
        public string Key { get; set; } = "";
        public string JobKey => Key;
        public JobFromType JobFrom { get; set; }
        public string OwnerWorker { get; set; }
        public string ProviderType { get; set; }
        public ScheduleType ScheduleType => Type;
        public string Title { get; set; } = "";
        /// <summary>
        /// 开始时间戳
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 最末次执行时间戳
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// Job状态
        /// </summary>
        public JobLifeStatus Status { get; set; }
        /// <summary>
        /// 被指派的实际执行机器Ip
        /// </summary>
        public string RunHostIp { get; set; } = "";
        /// <summary>
        /// 是否只执行一次
        /// </summary>
        public bool IsOnce { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public ScheduleType Type { get; set; }
        /// <summary>
        /// 是否以间隔的形式
        /// </summary>
        public bool IsInterval { get; set; }
        /// <summary>
        /// 间隔时间
        /// </summary>
        public long Interval { get; set; }
        /// <summary>
        /// 是否为空
        /// </summary>
        public bool IsEmpty { get; set; }
        /// <summary>
        /// Get-only and never set, so always false; the schedule fields below are always empty.
        /// </summary>
        public bool IsWeekDay { get; }
        /// <summary>
        /// 表示每月的某些天
        /// </summary>
        public bool IsDay { get; }
        public string Second { get; } = "";
        public string Minute { get; } = "";
        public string Hour { get; } = "";
        public string Day { get; } = "";
        public string Month { get; } = "";
        public string Year { get; } = "";
        /// <summary>
        /// The schedule fields are read as comma-separated integers with empty entries dropped;
        /// the fields are always empty, so these arrays (and DaysOfWeek) are always empty.
        /// </summary>
        public int[] Seconds => Second.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => int.Parse(item)).ToArray();
        public int[] Minutes => Minute.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => int.Parse(item)).ToArray();
        public int[] Hours => Hour.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => int.Parse(item)).ToArray();
        public int[] Days => Day.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => int.Parse(item)).ToArray();
        /// <summary>
        /// Day holds weekday numbers when IsWeekDay is set and month days otherwise; it is read the
        /// same way as the other fields and cast to DayOfWeek.
        /// </summary>
        public DayOfWeek[] DaysOfWeek => IsWeekDay ? Day.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => (DayOfWeek)int.Parse(item)).ToArray() : Array.Empty<DayOfWeek>() ;
        public int[] Months => Month.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => int.Parse(item)).ToArray();
        public int[] Years => Year.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => int.Parse(item)).ToArray();

        /// <summary>
        /// 获取当前任务执行计划条件
        /// </summary>
        /// <returns></returns>
        public TimerSchedule GetJobSchedule()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 获取指定时间之后的下一次可执行时间
        /// </summary>
        /// <param name="current">指定时间戳</param>
        /// <returns></returns>
        public long GetNextTime(long current)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 获取当前时间之后的下一次可执行时间
        /// </summary>
        /// <returns></returns>
        public long GetNextTime()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 获取计划为执行点时间列表
        /// </summary>
        /// <param name="current"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public long[] GetNextTimeList(long current, int count)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 获取除当前计划执行点后剩余权重
        /// </summary>
        /// <returns></returns>
        public long GetWeight()
        {
            throw new NotImplementedException();
        }

    }
}
