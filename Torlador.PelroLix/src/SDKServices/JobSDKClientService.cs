/*
 * Forwards job host and job operations to an SDK client type that is looked up by its type name,
 * and calls that client's methods by name through the base service's InvokeSDKMethodAsync. Every
 * method takes the same path: it resolves the client type and throws if it is missing, checks its
 * arguments, calls the SDK method, and turns a failed or null result into null, an empty array or
 * a plain return. Object results from the SDK are copied into local JobHost or JobInfo instances
 * with CloneObject. HostJobsRegisterAsync first copies the other way, filling an SDK-side job from
 * the caller's job.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Melbetro=Torlador.Melbetro;
using MelbetroDB=Torlador.Melbetro.DB;
using MelbetroORM=Torlador.Melbetro.ORM;
using MelbetroCore=Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.Common;
using Torlador.Melbetro.Job;
using Torlador.PelroLix;
using Torlador.PelroLix.Entities;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 任务SDK客户端服务
    /// </summary>
    public class JobSDKClientService : SDKBaseService, IJobSDKClientService
    {
        #region Constructors
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public JobSDKClientService()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 获取服务生命周期方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope
        {
            // Singleton keeps one instance for every caller. The class has no instance fields, and
            // each method looks up the SDK client type again on every call.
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
        /// 主机在应用端注册
        /// </summary>
        /// <param name="hostKey"></param>
        public async Task<ITimerHost> HostRegisterAsync(string hostKey)
        {
            // The client type is resolved before the arguments are checked, so an unregistered SDK
            // throws even when hostKey is empty.
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException("hostKey");
            }

            // The SDK method is named by a string, so renaming HostRegister on the client side
            // breaks this call at run time rather than at compile time.
            var result = await this.InvokeSDKMethodAsync(sdkClientType, "HostRegister", hostKey);
            // A failed call and a missing result both come back as null, so callers cannot tell an
            // SDK error from a host that was not returned.
            if (!result.Success)
            {
                return null;
            }

            if (result.Result == null)
            {
                return null;
            }

            // The SDK's object is copied onto a new JobHost, so callers get a local ITimerHost
            // implementation instead of the SDK's own type.
            var jobMerchant = this.CloneObject(result.Result, new JobHost());

            return jobMerchant;
        }

        /// <summary>
        /// 主机添加任务
        /// </summary>
        /// <param name="job"></param>
        public async Task<ITimerJob> HostJobsRegisterAsync(string hostKey, ITimerJob job)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            // The hostKey and job checks run after the client type lookup, and a null job is
            // rejected before any reflection on the SDK assembly.
            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException("hostKey");
            }
            if (job == null)
            {
                throw new ArgumentNullException("job");
            }
            // TimerJob is taken from the client type's own assembly, so the object passed to
            // HostJobsRegister is the SDK's type, built through its public parameterless
            // constructor.
            var sdkTimerJobType = sdkClientType.Assembly.GetType("Torlador.SDK.Job.TimerJob");
            var sdkJob = sdkTimerJobType.GetConstructor(new Type[] { }).Invoke(new object[] { });

            // Copying must finish before the SDK call, because the SDK receives sdkJob and not the
            // caller's job.
            this.CloneObject(job, sdkJob);

            // hostKey and the filled sdkJob go to HostJobsRegister. The object the SDK returns,
            // not the caller's job, is what gets cloned into the JobInfo result.
            var result = await this.InvokeSDKMethodAsync(sdkClientType, "HostJobsRegister", hostKey, sdkJob);
            if (!result.Success)
            {
                return null;
            }

            if (result.Result == null)
            {
                return null;
            }

            var jobInfo = this.CloneObject(result.Result, new JobInfo());

            return jobInfo;
        }

        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<ITimerJob> GetJobAsync(string hostId, string key)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(hostId))
            {
                throw new ArgumentNullException("hostId");
            }

            // Only hostId is checked here; key goes to GetJob exactly as given, null or empty
            // included.
            var result = await this.InvokeSDKMethodAsync(sdkClientType, "GetJob", hostId, key);
            if (!result.Success)
            {
                return null;
            }

            if (result.Result == null)
            {
                return null;
            }

            var jobInfo = this.CloneObject(result.Result, new JobInfo());

            return jobInfo;
        }
        
        /// <summary>
        /// 获取任务内容
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<string> GetJobContentAsync(string hostId, string key)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(hostId))
            {
                throw new ArgumentNullException("hostId");
            }

            var result = await this.InvokeSDKMethodAsync(sdkClientType, "GetJobContent", hostId, key);
            if (!result.Success)
            {
                return null;
            }

            if (result.Result == null)
            {
                return null;
            }

            // The direct cast requires the SDK to return a string; any other type throws
            // InvalidCastException instead of returning null.
            var jobContent = (string)result.Result;

            return jobContent;
        }

        /// <summary>
        /// 获取任务列表
        /// </summary>
        /// <param name="hostId"></param>
        /// <returns></returns>
        public async Task<ITimerJob[]> GetJobListAsync(string hostId, int span = 0)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册,请检查SDK是否已注册");
            }

            if (string.IsNullOrEmpty(hostId))
            {
                throw new ArgumentNullException("hostId");
            }

            // span defaults to 0 and is passed through unchanged, so its meaning is set by the
            // SDK's GetJobList.
            var result = await this.InvokeSDKMethodAsync(sdkClientType, "GetJobList", hostId, span);
            // A failed call or a null result gives an empty array rather than null, so callers can
            // enumerate the result without a null check.
            if (!result.Success)
            {
                return new ITimerJob[0];
            }

            if (result.Result == null)
            {
                return new ITimerJob[0];
            }

            // Each element of the SDK's object array is cloned into its own JobInfo, in order; an
            // array of three SDK jobs yields three JobInfo items.
            var jobInfoList = 
                    (result.Result as object[]).Select(p => this.CloneObject(p, new JobInfo())).ToArray();

            return jobInfoList;
        }

        public async Task<ITimerJob> SendJobNoticeAsync(string key, string message, string text)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException("text");
            }

            // This call uses the object-typed generic overload of InvokeSDKMethodAsync, and the
            // reply, when present, is cloned into a JobInfo as in the lookup methods.
            var result = await this.InvokeSDKMethodAsync<object>(sdkClientType, "SendJobNotice", key, message, text);
            if (!result.Success)
            {
                return null;
            }

            if (result.Result == null)
            {
                return null;
            }

            var jobInfo = this.CloneObject(result.Result, new JobInfo());

            return jobInfo;
        }

        public async Task AddJobLogAsync(string key, string logMsg)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(logMsg))
            {
                throw new ArgumentNullException("logMsg");
            }
            
            var result = await this.InvokeSDKMethodAsync<object>(sdkClientType, "AddJobLog", key, logMsg);
            // The log methods signal problems only through the argument and client type exceptions
            // above. A failed SDK call returns quietly, and a successful result is read and
            // discarded.
            if (!result.Success)
            {
                return;
            }

            _ = result.Result;
        }

        public async Task AddTimerLogAsync(string key, string logMsg, string timerStatus)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(logMsg))
            {
                throw new ArgumentNullException("logMsg");
            }

            if (string.IsNullOrEmpty(timerStatus))
            {
                throw new ArgumentNullException("timerStatus");
            }

            // All three strings, timerStatus included, must be non-empty before AddTimerLog is
            // called; a failed call ends the method without any error.
            var result = await this.InvokeSDKMethodAsync<object>(sdkClientType, "AddTimerLog", key, logMsg, timerStatus);
            if (!result.Success)
            {
                return;
            }

            _ = result.Result;
        }

        public async Task AddHostLogAsync(string hostKey, string level, string logMsg)
        {
            string sdkClientTypeName = "Torlador.SDK.Job.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException("hostKey");
            }

            if (string.IsNullOrEmpty(level))
            {
                throw new ArgumentNullException("level");
            }

            if (string.IsNullOrEmpty(logMsg))
            {
                throw new ArgumentNullException("logMsg");
            }

            // The level, host key and message are all required; as in the other log methods, a
            // failed call ends the method without any error.
            var result = await this.InvokeSDKMethodAsync<object>(sdkClientType, "AddHostLog", hostKey, level, logMsg);
            if (!result.Success)
            {
                return;
            }

            _ = result.Result;
        }
    }
}
