/*
 * Wraps a job-scheduling SDK client that is reached only by reflection. Every method looks up the
 * client type by the name "Torlador.SDK.Job.Client", checks its arguments, calls an SDK method by
 * name with a boxed argument array, and maps the outcome back to local types. The client lookup
 * always comes before the argument checks, so an unregistered client raises a plain Exception even
 * when the arguments are also bad. A failed call (Success false) or a null result is not raised:
 * object-returning methods give null, GetJobListAsync gives an empty array, and the log methods
 * just return. The class has no fields, so each call repeats the lookup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SDK;
using JobHost = Torlador.Melbetro.Job.Entities.TimerHost;
using JobInfo = Torlador.Melbetro.Job.Entities.TimerJob;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    using Exception = System.Exception;

    /// <summary>
    ///     任务调度服务
    /// </summary>
    public class JobSDKClientService : SDKBaseService, IJobSDKClientService
    {
        /// <summary>
        ///     构造
        /// </summary>
        public JobSDKClientService()
        {

        }

        /// <summary>
        ///     声明服务生命周期范围
        /// </summary>
        /// <returns></returns>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;



        /// <summary>
        ///     注册调度主机并返回调度主机信息
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        public async Task<ITimerHost> HostRegisterAsync(string hostKey)
        {
            // A null lookup ends the call with a plain Exception whose message includes this name,
            // before hostKey is looked at.
            var clientTypeName = "Torlador.SDK.Job.Client";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException(nameof(hostKey));
            }
            // The SDK method is named by a string rather than bound at compile time, and hostKey
            // is its only argument.
            var re = await InvokeSDKMethodAsync(clientType, "HostRegister", new object[] { hostKey });
            // A failed call and a successful call with no result both become null, so callers
            // cannot tell them apart from the return value.
            if (!re.Success)
            {
                return null;
            }
            if (re.Result == null)
            {
                return null;
            }

            // The returned object is passed to CloneObject together with a new local TimerHost.
            // The as-cast turns any outcome that is not an ITimerHost into null instead of
            // throwing.
            return this.CloneObject(re.Result, new JobHost()) as ITimerHost;

        }

        /// <summary>
        ///     注册调度主机下的任务并返回任务信息
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="job"></param>
        public async Task<ITimerJob> HostJobsRegisterAsync(string hostKey, ITimerJob job)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException(nameof(hostKey));
            }
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            // The SDK's own TimerJob type is looked up by full name in the client type's assembly
            // and built through its public parameterless constructor. The SDK method then receives
            // an instance of that type rather than the caller's ITimerJob.
            var sdkTimerJobType = clientType.Assembly.GetType("Torlador.SDK.Job.TimerJob");
            object sdkJob = sdkTimerJobType.GetConstructor(new Type[] { }).Invoke(new object[] { });
            // CloneObject's return value is ignored here. sdkJob itself goes into the argument
            // array below, so this call has to run before the invoke.
            CloneObject(job, sdkJob);

            var re = await InvokeSDKMethodAsync(clientType, "HostJobsRegister", new object[] { hostKey, sdkJob });
            if (!re.Success)
            {
                return null;
            }
            if (re.Result == null)
            {
                return null;
            }

            // The registered job comes back paired with a new local TimerJob, aliased JobInfo in
            // this file.
            return CloneObject(re.Result, new JobInfo()) as ITimerJob;

        }

        /// <summary>
        ///     根据任务主键返回任务信息
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<ITimerJob> GetJobAsync(string hostId, string key)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            // Only hostId is required. key is passed on unchecked and may be null or empty.
            if (string.IsNullOrEmpty(hostId))
            {
                throw new ArgumentNullException(nameof(hostId));
            }
            var re = await InvokeSDKMethodAsync(clientType, "GetJob", new object[] { hostId, key });
            if (!re.Success)
            {
                return null;
            }
            if (re.Result == null)
            {
                return null;
            }
            return this.CloneObject(re.Result, new JobInfo()) as ITimerJob;

        }

        /// <summary>
        /// Fetches a job's content as text, with the same checks as GetJobAsync; key is again
        /// passed on unchecked.
        /// </summary>
        public async Task<string> GetJobContentAsync(string hostId, string key)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            if (string.IsNullOrEmpty(hostId))
            {
                throw new ArgumentNullException(nameof(hostId));
            }
            var re = await InvokeSDKMethodAsync(clientType, "GetJobContent", new object[] { hostId, key });
            if (!re.Success)
            {
                return null;
            }
            if (re.Result == null)
            {
                return null;
            }
            // The result is cast, not converted, so a result that is not a string throws
            // InvalidCastException instead of returning null.
            return (string)re.Result;

        }

        /// <summary>
        ///     返回任务列表
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="span"></param>
        public async Task<ITimerJob[]> GetJobListAsync(string hostId, int span = 0)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册,请检查SDK是否已注册");
            }
            if (string.IsNullOrEmpty(hostId))
            {
                throw new ArgumentNullException(nameof(hostId));
            }
            // span is boxed into the argument array, so with the default the SDK receives an
            // explicit 0.
            var re = await InvokeSDKMethodAsync(clientType, "GetJobList", new object[] { hostId, span });
            // Unlike the single-object methods, a failure or a null result gives an empty array,
            // so callers can enumerate the result without a null check.
            if (!re.Success)
            {
                return new ITimerJob[0];
            }
            if (re.Result == null)
            {
                return new ITimerJob[0];
            }
            // The result is treated as object[], and each element is paired with its own new
            // TimerJob. Select keeps the element count, so a 3-element result gives a 3-element
            // array. Any element whose outcome is not an ITimerJob becomes a null entry.
            return ((re.Result as object[])!).Select(p => CloneObject(p!, new JobInfo()) as ITimerJob).ToArray()!;

        }


        /// <summary>
        /// 通知指定key的任务,及指定key的任务消息.内容
        /// </summary>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public async Task<ITimerJob> SendJobNoticeAsync(string key, string message, string text)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";

            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }


            // key, message and text must all be non-empty. They are checked in parameter order, so
            // the first empty one is the one named in the exception.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException(nameof(message));
            }
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException(nameof(text));
            }

            var re = await this.InvokeSDKMethodAsync<object>(clientType, "SendJobNotice", new object[] { key, message, text });

            if (!re.Success)
            {
                return null;
            }
            if (re.Result == null)
            {
                return null;
            }
            return CloneObject(re.Result, new JobInfo()) as ITimerJob;

        }

        /// <summary>
        ///     新增指定key的任务执行日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        public async Task AddJobLogAsync(string key, string logMsg)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";

            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }


            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrEmpty(logMsg))
            {
                throw new ArgumentNullException(nameof(logMsg));
            }

            // The SDK result is awaited but never returned. A failed call ends the method without
            // any signal, so only the lookup and the argument checks raise anything here.
            var re = await this.InvokeSDKMethodAsync<object>(clientType, "AddJobLog", new object[] { key, logMsg });

            if (!re.Success)
            {
                return;
            }

        }

        /// <summary>
        ///     新增指定key的任务执行日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="logMsg"></param>
        /// <param name="timerStatus"></param>
        /// <returns></returns>
        public async Task AddTimerLogAsync(string key, string logMsg, string timerStatus)
        {
            // Same shape as AddJobLogAsync, plus a third required string, timerStatus, which is
            // passed on as is.
            var clientTypeName = "Torlador.SDK.Job.Client";

            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }


            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrEmpty(logMsg))
            {
                throw new ArgumentNullException(nameof(logMsg));
            }

            if (string.IsNullOrEmpty(timerStatus))
            {
                throw new ArgumentNullException(nameof(timerStatus));
            }

            var re = await this.InvokeSDKMethodAsync<object>(clientType, "AddTimerLog", new object[] { key, logMsg, timerStatus });

            if (!re.Success)
            {
                return;
            }
        }



        /// <summary>
        ///     新增指定主机的日志
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="level"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        public async Task AddHostLogAsync(string hostKey, string level, string logMsg)
        {
            var clientTypeName = "Torlador.SDK.Job.Client";

            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }


            // hostKey, level and logMsg must all be non-empty. level is passed as a free string,
            // with no check against a fixed set of values.
            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException(nameof(hostKey));
            }
            if (string.IsNullOrEmpty(level))
            {
                throw new ArgumentNullException(nameof(level));
            }

            if (string.IsNullOrEmpty(logMsg))
            {
                throw new ArgumentNullException(nameof(logMsg));
            }

            // As with the other log calls, Success false is swallowed and nothing is returned.
            var re = await this.InvokeSDKMethodAsync<object>(clientType, "AddHostLog", new object[] { hostKey, level, logMsg });

            if (!re.Success)
            {
                return;
            }
        }
    }

}
