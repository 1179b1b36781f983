extern alias core;
using System;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// The older core's plan helper of the DB scheduler (TimerJobModel's GetNextTime and description), for the plans of
    /// ITimerSchedule in this folder: the plan as 013's newer plan (one value a field; an unset field, none: every one),
    /// whose TimerSchedule searches the next time and describes it.
    /// </summary>
    public static class TimerSchedule
    {
        /// <summary>
        /// The next run after current (ms); 0 when the plan has none (a one-off plan passed, or past EndTime).
        /// </summary>
        public static long GetNextTime(long current, ITimerSchedule schedule) => core::Torlador.Melbetro.Job.TimerSchedule.GetNextTime(current, ToPlan(schedule));

        /// <summary>
        /// 计划描述，如“*年*月*日*时*分30秒”（* 为每一个）或“每60秒执行”
        /// </summary>
        public static string GetDescription(ITimerSchedule schedule) => core::Torlador.Melbetro.Job.TimerSchedule.GetDescription(ToPlan(schedule));

        internal static core::Torlador.Melbetro.Job.TimerSchedule ToPlan(ITimerSchedule schedule)
        {
            int[] one(int value, int unset) => value <= unset ? new int[0] : new[] { value };
            var plan = schedule.IsInterval ? new core::Torlador.Melbetro.Job.TimerSchedule(schedule.Interval)
                : schedule.IsWeek ? new core::Torlador.Melbetro.Job.TimerSchedule(one(schedule.Second, -1), one(schedule.Minute, -1), one(schedule.Hour, -1),
                    schedule.Day < 0 ? new DayOfWeek[0] : new[] { (DayOfWeek)schedule.Day }, one(schedule.Month, 0), one(schedule.Year, 0))
                : new core::Torlador.Melbetro.Job.TimerSchedule(one(schedule.Second, -1), one(schedule.Minute, -1), one(schedule.Hour, -1),
                    one(schedule.Day, 0), one(schedule.Month, 0), one(schedule.Year, 0));
            plan.StartTime = schedule.StartTime;
            plan.EndTime = schedule.EndTime;
            return plan;
        }
    }
}
