extern alias core;
using System;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// The older core's plan helper of the DB scheduler (TimerJobModel's GetNextTime and description), for the plans of
    /// ITimerSchedule in this folder; 013's TimerSchedule does the same for its newer plans.
    /// </summary>
    public static class TimerSchedule
    {
        /// <summary>
        /// The next run after current (ms), searched second by second field by field; 0 when the plan has none (a one-off
        /// plan passed, or past EndTime).
        /// </summary>
        public static long GetNextTime(long current, ITimerSchedule schedule)
        {
            long next;
            if (schedule.IsInterval)
            {
                if (schedule.Interval <= 0) return 0;
                long step = schedule.Interval * 1000;
                next = schedule.StartTime > current ? schedule.StartTime
                    : schedule.StartTime > 0 ? schedule.StartTime + ((current - schedule.StartTime) / step + 1) * step
                    : current + step;
            }
            else
            {
                var t = Math.Max(current / 1000 * 1000 + 1000, (schedule.StartTime + 999) / 1000 * 1000).ToDateTime();
                int lastYear = schedule.Year > 0 ? schedule.Year : t.Year + 8;
                while (true)
                {
                    if (t.Year > lastYear)
                        return 0;
                    if (schedule.Year > 0 && t.Year != schedule.Year)
                        t = new DateTime(t.Year + 1, 1, 1);
                    else if (schedule.Month > 0 && t.Month != schedule.Month)
                        t = new DateTime(t.Year, t.Month, 1).AddMonths(1);
                    else if (schedule.IsWeek ? schedule.Day >= 0 && (int)t.DayOfWeek != schedule.Day : schedule.Day > 0 && t.Day != schedule.Day)
                        t = t.Date.AddDays(1);
                    else if (schedule.Hour >= 0 && t.Hour != schedule.Hour)
                        t = t.Date.AddHours(t.Hour + 1);
                    else if (schedule.Minute >= 0 && t.Minute != schedule.Minute)
                        t = t.Date.AddHours(t.Hour).AddMinutes(t.Minute + 1);
                    else if (schedule.Second >= 0 && t.Second != schedule.Second)
                        t = t.AddSeconds(1);
                    else
                        break;
                }
                next = t.ToLongTimeStamp();
            }
            return schedule.EndTime > 0 && next > schedule.EndTime ? 0 : next;
        }

        /// <summary>
        /// 计划描述，如“*年*月*日*时*分30秒”（* 为每一个）或“每60秒执行”
        /// </summary>
        public static string GetDescription(ITimerSchedule schedule)
        {
            if (schedule.IsInterval)
                return $"每{schedule.Interval}秒执行";
            string v(int x, int unset) => x <= unset ? "*" : x.ToString();
            var day = schedule.IsWeek ? "星期" + v(schedule.Day, -1) : v(schedule.Day, 0) + "日";
            return $"{v(schedule.Year, 0)}年{v(schedule.Month, 0)}月{day}{v(schedule.Hour, -1)}时{v(schedule.Minute, -1)}分{v(schedule.Second, -1)}秒";
        }
    }

    /// <summary>
    /// A DB timer (019: a MariaDB event) on a plan of the older shape: the plan as the ORM's (013's newer) plan
    /// </summary>
    public static class TimerScheduleExtend
    {
        public static int ExecuteAt(this IDBOperator op, ITimerSchedule schedule, bool selfDestruct)
        {
            int[] one(int value, int unset) => value <= unset ? new int[0] : new[] { value };
            var plan = schedule.IsInterval ? new core::Torlador.Melbetro.Job.TimerSchedule(schedule.Interval)
                : schedule.IsWeek ? new core::Torlador.Melbetro.Job.TimerSchedule(one(schedule.Second, -1), one(schedule.Minute, -1), one(schedule.Hour, -1),
                    schedule.Day < 0 ? new DayOfWeek[0] : new[] { (DayOfWeek)schedule.Day }, one(schedule.Month, 0), one(schedule.Year, 0))
                : new core::Torlador.Melbetro.Job.TimerSchedule(one(schedule.Second, -1), one(schedule.Minute, -1), one(schedule.Hour, -1),
                    one(schedule.Day, 0), one(schedule.Month, 0), one(schedule.Year, 0));
            plan.StartTime = schedule.StartTime;
            plan.EndTime = schedule.EndTime;
            return op.ExecuteAt(plan, selfDestruct);
        }
    }
}
