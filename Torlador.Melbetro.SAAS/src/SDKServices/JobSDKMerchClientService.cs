/*
 * Creates a job through a separate merch SDK client found by reflection, then attaches a schedule
 * to it with a second SDK call. The generic NewJob on the client is found by its shape, closed
 * over the caller's content type and called synchronously. Its result is held until the schedule
 * step has finished. The schedule type picks one of three SetJobSchedule overloads by exact
 * parameter types; any other type skips scheduling. A failure in either step returns null, and a
 * non-null creation result is mapped to a local TimerJob.
 */
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.SDK;
using System;
using System.Linq;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    ///     任务调度服务
    /// </summary>
    public class JobSDKMerchClientService : SDKBaseService, IJobSDKMerchClientService
    {


        /// <summary>
        ///     声明服务生命周期范围
        /// </summary>
        /// <returns></returns>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;


        /// <summary>
        /// 创建新任务.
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
        public virtual ITimerJob NewJob<T>(string key, string title, string group, T content, ITimerSchedule schedule
               , IUnionApp fromUnApp, string fromIp, bool manualEnabled = false, RunHostType hostType = RunHostType.ProjectBase)
            where T : IJobContent
        {
            // A null lookup throws before key is checked. title, group and content are passed on
            // without checks.
            var clientTypeName = "Torlador.SDK.Job.MerchClient";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            // Picks the generic method definition named NewJob that takes exactly five parameters
            // and closes it over T, so the SDK sees the caller's concrete content type.
            var newJob = clientType.GetMethods()
                .FirstOrDefault(m => m.Name == "NewJob" && m.IsGenericMethodDefinition && m.GetParameters().Length == 5)
                ?.MakeGenericMethod(typeof(T));
            // The argument order must match that five-parameter signature: key, title, group,
            // content, manualEnabled.
            var re = InvokeSDKMethod<object>(clientType, newJob, new object[] { key, title, group, content, manualEnabled});
            if (!re.Success)
            {
                return null;
            }

            // When setting its schedule fails, no job is returned. A null schedule throws here,
            // after the job has been created.
            switch (schedule.Type)
            {
                case ScheduleType.固定时间:
                    // GetMethod with an exact type array selects the (string, long, long, long)
                    // overload, which receives the interval, start time and end time.
                    var setJob_interval = clientType.GetMethod("SetJobSchedule", new Type[] {
                        typeof(string),typeof(long) ,typeof(long),typeof(long) });
                    
                    var intervalResult = InvokeSDKMethod<object>(clientType, setJob_interval, new object[] { key, schedule.Interval, schedule.StartTime, schedule.EndTime });
                    if (!intervalResult.Success)
                    {
                        return null;
                    }
                    break;
                case ScheduleType.星期_日_月:
                    // This overload differs from the date overload only in its fourth parameter,
                    // DayOfWeek[] instead of int[], and that difference is what tells the two
                    // apart.
                    var setJob_week = clientType.GetMethod("SetJobSchedule", new Type[] {
                        typeof(string),typeof(int[]),typeof(int[]),typeof(DayOfWeek[]),typeof(int[]),typeof(int[]),typeof(int[]),typeof(long),typeof(long) });

                    // Each integer in Days is cast to DayOfWeek, where 0 is Sunday and 1 is
                    // Monday. For example, Days {1, 5} reaches the SDK as {Monday, Friday}.
                    var weekResult= InvokeSDKMethod<object>(clientType, setJob_week, new object[] { key, schedule.Years, schedule.Months, schedule.Days
                        .Select(item=>(DayOfWeek)item).ToArray(), schedule.Hours, schedule.Minutes, schedule.Seconds, schedule.StartTime, schedule.EndTime });
                    if (!weekResult.Success)
                    {
                        return null;
                    }
                    break;
                case ScheduleType.年_月_日:
                    // Here Days goes through as a raw int[]. The year, month, hour, minute and
                    // second arrays and the time bounds are the same as in the weekly case.
                    var setJob_date = clientType.GetMethod("SetJobSchedule", new Type[] {
                        typeof(string),typeof(int[]),typeof(int[]),typeof(int[]),typeof(int[]),typeof(int[]),typeof(int[]),typeof(long),typeof(long) });
                    var dateResult = InvokeSDKMethod<object>(clientType, setJob_date, new object[] { key, schedule.Years, schedule.Months, schedule.Days, schedule.Hours, schedule.Minutes, schedule.Seconds, schedule.StartTime, schedule.EndTime });
                    if (!dateResult.Success)
                    {
                        return null;
                    }
                    break;
            }


            // The creation result is checked only after scheduling, so a null result still
            // triggers the schedule call before null is returned.
            if (re.Result == null)
            {
                return null;
            }

            return CloneObject(re.Result, new JobInfo()) as ITimerJob;
        }
    }

}
