using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 运行计划：Cron表达式、固定间隔、指定时间或时间数组
    /// 时间戳为13位（毫秒），空数组表示该项不限（*）
    /// </summary>
    public class TimerSchedule : ITimerSchedule
    {
        /// <summary>
        /// Cron表达式（以Cron构造时）
        /// </summary>
        private CronExpression _cron;

        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public bool IsOnce { get; private set; }
        public ScheduleType Type { get; private set; }
        public bool IsInterval => Type == ScheduleType.Interval;
        public long Interval { get; private set; }
        public int[] Seconds { get; private set; } = new int[] { };
        public int[] Minutes { get; private set; } = new int[] { };
        public int[] Hours { get; private set; } = new int[] { };
        public int[] Days { get; private set; } = new int[] { };
        public DayOfWeek[] DaysOfWeek { get; private set; } = new DayOfWeek[] { };
        public bool IsWeekDay => Type == ScheduleType.Week;
        public bool IsDay => Type == ScheduleType.Day;
        public int[] Months { get; private set; } = new int[] { };
        public int[] Years { get; private set; } = new int[] { };
        public bool IsEmpty => Type == ScheduleType.None || (IsInterval && Interval <= 0);

        /// <summary>
        /// Cron格式计划（秒 分 时 日 月 周 [年]）
        /// </summary>
        public TimerSchedule(string cron)
        {
            _cron = new CronExpression(cron);
            IsOnce = _cron.IsOnce();
            Seconds = GetFlags(_cron.Seconds, 0);
            Minutes = GetFlags(_cron.Minutes, 0);
            Hours = GetFlags(_cron.Hours, 0);
            Days = GetFlags(_cron.Days, 1);
            Months = GetFlags(_cron.Month, 1);
            Years = GetFlags(_cron.Year, 2019);
            DaysOfWeek = GetFlags(_cron.Weeks, 0).Select(p => (DayOfWeek)p).ToArray();
            // A week field that names some but not all weekdays makes this a weekly plan.
            Type = DaysOfWeek.Length > 0 && DaysOfWeek.Length < 7 ? ScheduleType.Week : ScheduleType.Day;
        }

        /// <summary>
        /// 固定间隔计划（秒）
        /// </summary>
        public TimerSchedule(long interval)
        {
            Type = ScheduleType.Interval;
            Interval = interval;
        }

        /// <summary>
        /// 指定时间执行一次
        /// </summary>
        public TimerSchedule(DateTime time)
            : this(new[] { time.Second }, new[] { time.Minute }, new[] { time.Hour }, new[] { time.Day }, new[] { time.Month }, new[] { time.Year })
        {
            IsOnce = true;
        }

        /// <summary>
        /// 每天指定时分秒执行
        /// </summary>
        public TimerSchedule(int second, int minute, int hour)
            : this(new[] { second }, new[] { minute }, new[] { hour }, new int[] { }, new int[] { }, new int[] { })
        {
        }

        /// <summary>
        /// 按日计划
        /// </summary>
        public TimerSchedule(int[] seconds, int[] minutes, int[] hours, int[] days, int[] months, int[] years)
        {
            Type = ScheduleType.Day;
            Seconds = seconds ?? Seconds;
            Minutes = minutes ?? Minutes;
            Hours = hours ?? Hours;
            Days = days ?? Days;
            Months = months ?? Months;
            Years = years ?? Years;
        }

        /// <summary>
        /// 按周计划
        /// </summary>
        public TimerSchedule(int[] seconds, int[] minutes, int[] hours, DayOfWeek[] days, int[] months, int[] years)
            : this(seconds, minutes, hours, new int[] { }, months, years)
        {
            Type = ScheduleType.Week;
            DaysOfWeek = days ?? DaysOfWeek;
        }

        public long GetNextTime(long current) => GetNextTime(current, this);

        public long GetNextTime() => GetNextTime(DateTime.Now.ToLongTimeStamp(), this);

        public long[] GetNextTimeList(long current, int count)
        {
            var list = new long[count];
            long t = current;
            for (int i = 0; i < count && t > 0; i++)
            {
                t = GetNextTime(t);
                list[i] = t;
            }
            return list;
        }

        /// <summary>
        /// 权重：执行越频繁权重越高
        /// </summary>
        public long GetWeight()
        {
            if (IsInterval)
                return Interval > 0 ? 1000 * 1000 / Interval : 0;
            if (Seconds.Length != 1)
                return 1000;
            if (Minutes.Length != 1)
                return 16;
            if (Hours.Length != 1)
                return 10;
            return 1;
        }

        public override string ToString() => _cron != null ? _cron.ToString() : GetDescription(this);

        /// <summary>
        /// 获取计划在指定时间之后的下一次执行时间戳，无后续时间返回0
        /// </summary>
        public static long GetNextTime(long current, ITimerSchedule schedule)
        {
            if (schedule == null || schedule.IsEmpty)
                return 0;

            long next;
            if (schedule.IsInterval)
            {
                long step = schedule.Interval * 1000;
                if (schedule.StartTime > current)
                    next = schedule.StartTime;
                else if (schedule.StartTime > 0)
                    next = schedule.StartTime + ((current - schedule.StartTime) / step + 1) * step;
                else
                    next = current + step;
            }
            else
            {
                // The search runs on whole seconds, from the second after current (or from
                // StartTime when that is later).
                long from = Math.Max(current / 1000 * 1000 + 1000, (schedule.StartTime + 999) / 1000 * 1000);
                var t = from.ToDateTime();
                int lastYear = schedule.Years != null && schedule.Years.Length > 0 ? schedule.Years.Max() : t.Year + 8;
                while (true)
                {
                    if (t.Year > lastYear)
                        return 0;
                    if (!Match(schedule.Years, t.Year))
                        t = new DateTime(t.Year + 1, 1, 1);
                    else if (!Match(schedule.Months, t.Month))
                        t = new DateTime(t.Year, t.Month, 1).AddMonths(1);
                    else if (schedule.IsWeekDay ? !Match(schedule.DaysOfWeek, t.DayOfWeek) : !Match(schedule.Days, t.Day))
                        t = t.Date.AddDays(1);
                    else if (!Match(schedule.Hours, t.Hour))
                        t = t.Date.AddHours(t.Hour + 1);
                    else if (!Match(schedule.Minutes, t.Minute))
                        t = t.Date.AddHours(t.Hour).AddMinutes(t.Minute + 1);
                    else if (!Match(schedule.Seconds, t.Second))
                        t = t.AddSeconds(1);
                    else
                        break;
                }
                next = t.ToLongTimeStamp();
            }

            if (schedule.EndTime > 0 && next > schedule.EndTime)
                return 0;
            return next;
        }

        /// <summary>
        /// 计划描述
        /// </summary>
        public static string GetDescription(ITimerSchedule schedule)
        {
            if (schedule.IsInterval)
                return $"每{schedule.Interval}秒执行";
            var day = schedule.IsWeekDay
                ? "星期" + Join(schedule.DaysOfWeek?.Select(p => (int)p).ToArray())
                : Join(schedule.Days) + "日";
            return $"{Join(schedule.Years)}年{Join(schedule.Months)}月{day}{Join(schedule.Hours)}时{Join(schedule.Minutes)}分{Join(schedule.Seconds)}秒";
        }

        private static bool Match<TValue>(TValue[] values, TValue value)
        {
            return values == null || values.Length == 0 || values.Contains(value);
        }

        private static string Join(int[] values)
        {
            return values == null || values.Length == 0 ? "*" : string.Join(",", values);
        }

        /// <summary>
        /// 由Cron标记数组（1为选中）取出选中的值
        /// </summary>
        private static int[] GetFlags(int[] flags, int offset)
        {
            return Enumerable.Range(0, flags.Length).Where(i => flags[i] == 1).Select(i => i + offset).ToArray();
        }
    }
}
