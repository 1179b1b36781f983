/*
 * Creates a scheduled job through a merchant SDK client type found by name, calling its generic
 * NewJob and then one SetJobSchedule overload, both picked by reflection. NewJob runs first with
 * the key, title, group, typed content and manual flag. A schedule matching the schedule type is
 * then attached to the same key, and the object NewJob returned is cloned into a TimerJob entity.
 * Any failed SDK call makes the method return null.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Net.Http;
using Melbetro=Torlador.Melbetro;
using MelbetroORM=Torlador.Melbetro.ORM;
using MelbetroCore=Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.Job;
using JobInfo = Torlador.Melbetro.Job.Entities.TimerJob;
using Torlador.PelroLix;
using Torlador.PelroLix.Entities;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 任务SDK商户客户端服务
    /// </summary>
    public class JobSDKMerchClientService : SDKBaseService, IJobSDKMerchClientService
    {
        #region Constructors
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public JobSDKMerchClientService()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 获取服务生命周期方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope
        {
            // One shared instance is enough here because the class keeps no fields; each call
            // resolves the client type and its methods again.
            get
            {                //实现 Melbetro.Core.IService 接口时生效
                //指定服务的生命周期处理方式
                //Singleton:服务被创建后，对全局有效，内存保持服务实例，默认方式
                //RequestLifetime:服务从创建到Http请求完成，此作用域在http请求完成后释放
                return Melbetro.Core.ServiceLifeScope.Singleton;
            }
        }
        #endregion

        /// <summary>
        /// 应用注册任务
        /// </summary>
        public virtual ITimerJob NewJob<T>(string key, string title, string group, T content, ITimerSchedule schedule
                                        , IClientApp fromUnApp, string fromIp
                                        , bool manualEnabled = false
                                        , RunHostType hostType = RunHostType.Any) where T : IJobContent
        {
            string sdkClientTypeName = "Torlador.SDK.Job.MerchClient";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // The method chosen is the client's generic definition named NewJob with exactly five
            // parameters, closed over T. It receives key, title, group, content and manualEnabled
            // in that order.
            var newJob = sdkClientType.GetMethods()
                .FirstOrDefault(m => m.Name == "NewJob" && m.IsGenericMethodDefinition && m.GetParameters().Length == 5)
                ?.MakeGenericMethod(typeof(T));
            var result = this.InvokeSDKMethod<object>(sdkClientType, newJob, key, title, group, content, manualEnabled);
            if (!result.Success)
            {
                return null;
            }

            // Each schedule type picks a SetJobSchedule overload by its exact parameter types. For
            // Interval these are the key and three longs holding the interval, start time and end
            // time.
            if (schedule.Type == ScheduleType.Interval)
            {
                var methodInt = sdkClientType.GetMethod("SetJobSchedule", new Type[] { typeof(string), typeof(long), typeof(long), typeof(long) });
                var scheduleResult = this.InvokeSDKMethod<object>(sdkClientType, methodInt,
                                                key, schedule.Interval, schedule.StartTime, schedule.EndTime);
                if (!scheduleResult.Success)
                {
                    return null;
                }
            }
            // When setting its schedule fails, no job is returned.
            if (schedule.Type == ScheduleType.Day)
            {
                var methodDatetime = sdkClientType.GetMethod("SetJobSchedule", new Type[] { typeof(string),
                                                                        typeof(int[]), typeof(int[]), typeof(int[]),
                                                                        typeof(int[]), typeof(int[]), typeof(int[]),
                                                                        typeof(long), typeof(long) });
                var scheduleResult = this.InvokeSDKMethod<object>(sdkClientType, methodDatetime,
                                                key, schedule.Years, schedule.Months, schedule.Days,
                                                        schedule.Hours, schedule.Minutes, schedule.Seconds,
                                                        schedule.StartTime, schedule.EndTime);
                if (!scheduleResult.Success)
                {
                    return null;
                }
            }
            // Week reuses the Days array as weekdays by casting each int to DayOfWeek, so 0
            // becomes Sunday and 1 becomes Monday. Only the DayOfWeek[] third array tells this
            // overload apart from the Day one.
            if (schedule.Type == ScheduleType.Week)
            {
                var methodWeektime = sdkClientType.GetMethod("SetJobSchedule", new Type[] { typeof(string),
                                                                        typeof(int[]), typeof(int[]), typeof(DayOfWeek[]),
                                                                        typeof(int[]), typeof(int[]), typeof(int[]),
                                                                        typeof(long), typeof(long) });
                var scheduleResult = this.InvokeSDKMethod<object>(sdkClientType, methodWeektime,
                                                key, schedule.Years, schedule.Months, schedule.Days.Select(item => (DayOfWeek)item).ToArray(),
                                                        schedule.Hours, schedule.Minutes, schedule.Seconds,
                                                        schedule.StartTime, schedule.EndTime);
                if (!scheduleResult.Success)
                {
                    return null;
                }
            }

            // The returned entity is built from NewJob's result, not from any schedule call. A
            // schedule type other than Interval, Day or Week sets no schedule and still reaches
            // this point.
            if (result.Result == null)
            {
                return null;
            }

            return this.CloneObject(result.Result, new JobInfo());
        }
    }
}
