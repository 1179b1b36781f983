/*
 * Attribute that a worker class carries to declare its job title, an optional disabled flag and
 * its timing. Each constructor builds the TimerSchedule right away from one form of timing: a cron
 * string, an interval, a single DateTime, scalar second, minute and hour values, or arrays of
 * parts. When a constructor is not given days, months or years, it passes empty arrays for them.
 * JobWorker reads the attribute in its constructor and takes the schedule through
 * GetTimerSchedule.
 */
using System;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 标记计划
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JobWorkerAttribute : Attribute
    {
        /// <summary>
        /// Built once in whichever constructor runs, and never reassigned afterwards.
        /// </summary>
        private ITimerSchedule _timerSchedule;
        /// <summary>
        /// 作业名称
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 是否禁用
        /// </summary>
        public bool Disabled { get; private set; }
        /// <summary>
        /// 构造函数一
        /// </summary>
        public JobWorkerAttribute(string title, string cron, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // Parsing the cron expression is left entirely to TimerSchedule.
            _timerSchedule = new TimerSchedule(cron);
        }
        /// <summary>
        /// 构造函数二
        /// </summary>
        public JobWorkerAttribute(string title, long interval, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // The interval is passed through unchanged; its unit is defined by TimerSchedule.
            _timerSchedule = new TimerSchedule(interval);
        }
        /// <summary>
        /// 构造函数三
        /// </summary>
        public JobWorkerAttribute(string title, DateTime time, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // This form schedules against a single DateTime value.
            _timerSchedule = new TimerSchedule(time);
        }
        /// <summary>
        /// 构造函数四
        /// </summary>
        public JobWorkerAttribute(string title, int second, int minute, int hour, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // This overload takes single integers rather than arrays for second, minute and hour.
            _timerSchedule = new TimerSchedule(second, minute, hour);
        }
        /// <summary>
        /// 构造函数五
        /// </summary>
        public JobWorkerAttribute(string title, int[] seconds, int[] minutes, int[] hours, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // Days, months and years are given as empty arrays, so TimerSchedule gets non-null
            // values for every part.
            _timerSchedule = new TimerSchedule(seconds, minutes, hours, new int[] { }, new int[] { }, new int[] { });
        }
        /// <summary>
        /// 构造函数六
        /// </summary>
        public JobWorkerAttribute(string title, int[] seconds, int[] minutes, int[] hours, DayOfWeek[] days, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // Days are given as DayOfWeek values here, while months and years stay empty.
            _timerSchedule = new TimerSchedule(seconds, minutes, hours, days, new int[] { }, new int[] { });
        }
        /// <summary>
        /// 构造函数七
        /// </summary>
        public JobWorkerAttribute(string title, int[] seconds, int[] minutes, int[] hours, DayOfWeek[] days, int[] months, int[] years, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // All six parts are supplied, with days as DayOfWeek values.
            _timerSchedule = new TimerSchedule(seconds, minutes, hours, days, months, years);
        }
        /// <summary>
        /// 构造函数八
        /// </summary>
        public JobWorkerAttribute(string title, int[] seconds, int[] minutes, int[] hours, int[] days, int[] months, int[] years, bool disabled = false)
        {
            Title = title;
            Disabled = disabled;
            // This has the same shape as the previous constructor, but days are int[]. Passing new
            // int[] { 1, 15 } for days therefore selects this overload instead of the DayOfWeek
            // one.
            _timerSchedule = new TimerSchedule(seconds, minutes, hours, days, months, years);
        }
        /// <summary>
        /// 获取计划实例
        /// </summary>
        /// <returns></returns>
        public ITimerSchedule GetTimerSchedule()
        {
            // Returns the same instance built in the constructor, which JobWorker stores as its
            // Schedule.
            return _timerSchedule;
        }
    }
}
