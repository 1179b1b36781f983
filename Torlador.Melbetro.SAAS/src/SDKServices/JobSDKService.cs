/*
 * Creates a timer job through an SDK client type found by name, reaching its generic methods by
 * reflection at run time. NewTimerJob first calls the client's NewJob. It then calls one of three
 * SetJobSchedule overloads, picked by the schedule type. Only after both calls succeed does it
 * copy the created job onto a new JobInfo. Any unsuccessful SDK call ends the method with null
 * rather than an exception.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Fields;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.Core;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    public class JobSDKService : SDKBaseService
    {
        #region 生命周期

        /// <summary>
        /// Registered as a singleton; the class declares no fields of its own, so one instance
        /// serves every call.
        /// </summary>
        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope => Torlador.Melbetro.Core.ServiceLifeScope.Singleton;

        public JobSDKService()
        {
        }

        #endregion

        #region 客户端方法

        /// <summary>
        /// 创建定时任务
        /// </summary>
        /// <param name="key"></param>
        /// <param name="title"></param>
        /// <param name="group"></param>
        /// <param name="content"></param>
        /// <param name="schedule"></param>
        /// <param name="fromUnApp"></param>
        /// <param name="fromIp"></param>
        /// <param name="manualEnabled"></param>
        /// <param name="hostType"></param>
        /// <returns></returns>
        public virtual IJob NewTimerJob<T>(string key, string title, string group, T content, ITimerSchedule schedule, IUnionApp fromUnApp, string fromIp, bool manualEnabled = false, RunHostType hostType = RunHostType.SINGLE)
            where T : IJobContent
        {
            // The client type is looked up before any argument is checked, so an unregistered
            // client is reported even when key is empty.
            var clientTypeName = "Torlador.SDK.Job.MerchClient";
            var clientType = this.GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception($"客户端类型{clientTypeName}未注册");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            // NewJob is closed over T so the content keeps its compile-time type, and the argument
            // array must follow NewJob's parameter order: key, title, group, content,
            // manualEnabled.
            MethodInfo newMethod = clientType.GetMethod("NewJob").MakeGenericMethod(typeof(T));
            var newresult = InvokeSDKMethod<object>(clientType, newMethod, new object[] { key, title, group, content, manualEnabled });
            if (!newresult.Success)
            {
                return null;
            }
            switch (schedule.Type)
            {
                case ScheduleType.Minutely:
                    // Minutely schedules pass only the interval and the start and end times; the
                    // Type array selects the overload taking a string and three longs.
                    MethodInfo setMethod1 = clientType.GetMethod("SetJobSchedule", new Type[] { typeof(string), typeof(long), typeof(long), typeof(long) });
                    if (!InvokeSDKMethod<object>(clientType, setMethod1, new object[] { key, schedule.Interval, schedule.StartTime, schedule.EndTime }).Success)
                    {
                        return null;
                    }
                    break;
                case ScheduleType.OneTimer:
                    // OneTimer days are cast to DayOfWeek, so 0 becomes Sunday and 1 becomes
                    // Monday, and the overload whose fourth parameter is DayOfWeek[] is chosen.
                    MethodInfo setMethod2 = clientType.GetMethod("SetJobSchedule", new Type[] { typeof(string), typeof(int[]), typeof(int[]), typeof(DayOfWeek[]), typeof(int[]), typeof(int[]), typeof(int[]), typeof(long), typeof(long) });
                    if (!InvokeSDKMethod<object>(clientType, setMethod2, new object[] { key, schedule.Years, schedule.Months, schedule.Days.Select(item => (DayOfWeek)item).ToArray(), schedule.Hours, schedule.Minutes, schedule.Seconds, schedule.StartTime, schedule.EndTime }).Success)
                    {
                        return null;
                    }
                    break;
                // Loops and Timers share one overload, which takes the days as plain int values
                // with no DayOfWeek cast.
                case ScheduleType.Loops:
                case ScheduleType.Timers:
                    MethodInfo setMethod3 = clientType.GetMethod("SetJobSchedule", new Type[] { typeof(string), typeof(int[]), typeof(int[]), typeof(int[]), typeof(int[]), typeof(int[]), typeof(int[]), typeof(long), typeof(long) });
                    if (!InvokeSDKMethod<object>(clientType, setMethod3, new object[] { key, schedule.Years, schedule.Months, schedule.Days, schedule.Hours, schedule.Minutes, schedule.Seconds, schedule.StartTime, schedule.EndTime }).Success)
                    {
                        return null;
                    }
                    break;
            }
            // A schedule type not listed in the switch sets no schedule and still reaches this
            // point. The Result check comes after scheduling, so null can be returned for a job
            // whose schedule the client already accepted.
            if (newresult.Result == null)
            {
                return null;
            }
            // The SDK result is passed with a new JobInfo to CloneObject, and the IJob it yields
            // is returned in place of the raw client object.
            var job = CloneObject<IJob>(newresult.Result, new JobInfo());
            return job;
        }

        #endregion
    }
}
