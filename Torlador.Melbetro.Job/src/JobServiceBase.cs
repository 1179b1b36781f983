/*
 * Runs a distributed timer-job scheduler: each process registers itself as a host record, keeps it
 * alive with a heartbeat, polls the store for jobs bound to its HostId and runs those jobs in
 * local JobProvider instances held in the shared static _container. Storage is left to subclasses
 * through the abstract GetObject, GetObjects, SaveObject and SaveObjects members, which every
 * other method here reads and writes through. RegisterHost must be called first, with HostId set
 * beforehand. It fills Host and starts the heartbeat and load timers, and AllocateJobs and the
 * job-loading overload taking a job throw until it has run. Jobs are created as C# service calls,
 * HTTP calls or database timers. A manager host binds new jobs to the least-loaded live host, and
 * jobs owned by another host are passed on by an HTTP GET to that host's notify URL.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Job.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

namespace Torlador.Melbetro.Job
{
    using Exception = System.Exception;
    /// <summary>
    /// 作业调度基础服务类
    /// </summary>
    public abstract class JobServiceBase : BaseService, IJobService
    {
        /// <summary>
        /// Process-wide table of running job providers keyed by job key. It is static, so every
        /// JobServiceBase instance in the process shares one set of loaded jobs. The heartbeat, load
        /// and allocation timers all reach it from thread-pool threads, so it is a concurrent one.
        /// </summary>
        static IDictionary<string, JobProvider> _container = new ConcurrentDictionary<string, JobProvider>();

        /// <summary>
        /// Runs once per process, before the first use of the type, and asks MyType to cache the
        /// host, job and job-log models locally. These are the three record types this class reads
        /// on every heartbeat, poll and log write.
        /// </summary>
        static JobServiceBase()
        {
            //设置本地缓存
            MyType.CacheInLocal<TimerJobHostModel>();
            MyType.CacheInLocal<TimerJobModel>();
            MyType.CacheInLocal<TimerJobLogModel>();
        }

        /// <summary>
        /// Database session supplied by the concrete subclass.
        /// </summary>
        public abstract IDBSession DbSession { get; }




        /// <summary>
        /// Query by expression. Every lookup in this class goes through this method or the
        /// single-object overload below, so the subclass decides where hosts, jobs and logs live.
        /// </summary>
        public abstract T[] GetObjects<T>(Expression<Func<T, bool>> expression) where T : IJob, IOperation, new();
        public abstract T GetObject<T>(Expression<Func<T, bool>> expression) where T : IJob, IOperation, new();

        /// <summary>
        /// Lookup by key string, used by ApiRequest and SetJobSchedule. The other methods find jobs
        /// with an expression on Key instead.
        /// </summary>
        public abstract T GetObject<T>(string key) where T : IJob, IOperation, new();
        /// <summary>
        /// Writes one record and returns it. Callers set the record state first, Create for new
        /// records and Update for changed ones, and the heartbeat keeps the returned host as the
        /// new Host.
        /// </summary>
        protected abstract T SaveObject<T>(T obj) where T : IJob, IOperation, new();
        /// <summary>
        /// Batch write used by the heartbeat and by AllocateJobs for job and log arrays.
        /// </summary>
        protected abstract T[] SaveObjects<T>(params T[] objs) where T : IJob, IOperation, new();
        /// <summary>
        /// Table setup is left to the subclass; by default, tables that already exist are returned
        /// as they are.
        /// </summary>
        public abstract void InitialTable(TableExistOperationType drop = TableExistOperationType.Return);
        public abstract void InitialTable<T>(TableExistOperationType drop = TableExistOperationType.Return) where T : IOperation, IJob, new();
        public override ServiceProxcy LifeScope
        {
            get
            {
                // Reports the Sington proxy scope for this service.
                return ServiceProxcy.Sington;
            }
        }
        /// <summary>
        /// Monitoring data is built from this instance.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        /// <summary>
        /// 获取主机Id
        /// </summary>
        public string HostId { get; set; }

        /// <summary>
        /// 是否已注册主机
        /// </summary>
        public bool IsRegisterHost
        {
            get
            {
                // True once RegisterHost has stored and re-read the host record.
                // CreateLoadJobsTimer, AllocateJobs and LoadJob(ITimerJob) throw while this is
                // false.
                return Host != null;
            }
        }
        /// <summary>
        /// 获取或设置主机的心跳间隔(s)
        /// </summary>
        public int HeartingInterval { get; protected set; }
        /// <summary>
        /// 负责加载任务的轮训时间间隔(s)
        /// </summary>
        public int LoadInterval { get; protected set; }

        /// <summary>
        /// 获取当前主机通知地址格式
        /// </summary>
        public string NotifyFormatUrl
        {
            get
            {
                // Before registration there is no host, so an empty string is returned rather than
                // null.
                if (Host != null)
                {
                    return Host.NotifyFormatUrl;
                }
                return "";
            }
        }
        /// <summary>
        /// 获取当前主机
        /// </summary>
        public IJobHost Host { get; protected set; }

        /// <summary>
        /// Heartbeat timer for this instance. It is created only while null, so the RegisterHost
        /// call made from inside the heartbeat does not add a second timer.
        /// </summary>
        private System.Timers.Timer _heartTimer = null;

        /// <summary>
        /// Passes false to the BaseService constructor.
        /// </summary>
        protected JobServiceBase() : base(false)
        {
        }


        /// <summary>
        /// 创建服务Job
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <param name="key">Job键</param>
        /// <param name="title">Job标题</param>
        /// <param name="group">Job分组</param>
        /// <param name="schedule">任务计划（必填）</param>
        /// <param name="methodName">执行的方法</param>
        /// <param name="manualEnabled">是否可手工执行</param>
        /// <param name="args">方法参数清单</param>
        /// <returns></returns>
        public ITimerJob NewServiceJob<T>(string key, string title, string group, ITimerSchedule schedule, string methodName, bool manualEnabled = false, params object[] args) where T : IService
        {
            // Passes typeof(T) on to the overload that takes a Type, which checks it and generates
            // the code.
            return NewServiceJob(key, title, group, schedule, typeof(T), methodName, manualEnabled, args);
        }

        /// <summary>
        /// 创建服务Job
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <param name="key">Job键</param>
        /// <param name="title">Job标题</param>
        /// <param name="group">Job分组</param>
        /// <param name="schedule">任务计划（必填）</param>
        /// <param name="methodName">执行的方法</param>
        /// <param name="args">方法参数清单</param>
        /// <returns></returns>
        public ITimerJob NewServiceJob<T>(string key, string title, string group, ITimerSchedule schedule, string methodName, params object[] args) where T : IService
        {
            // Same as the overload above, with manual execution turned off.
            return NewServiceJob(key, title, group, schedule, typeof(T), methodName, false, args);
        }

        /// <summary>
        /// 创建服务Job
        /// </summary>
        /// <param name="key">Job键</param>
        /// <param name="title">Job标题</param>
        /// <param name="group">Job分组</param>
        /// <param name="schedule">任务计划（必填）</param>
        /// <param name="serviceType">服务类型</param>
        /// <param name="methodName">执行的方法</param>
        /// <param name="manualEnabled">是否可手工执行</param>
        /// <param name="args">方法参数清单</param>
        /// <returns></returns>
        public ITimerJob NewServiceJob(string key, string title, string group, ITimerSchedule schedule, Type serviceType, string methodName, bool manualEnabled = false, params object[] args)
        {
            // The service type is needed to write the typeof expression in the generated code.
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }
            // Looks up IService on the type by its full name, ignoring case, so only types that
            // implement the interface are accepted.
            if (serviceType.GetInterface(typeof(IService).FullName, true) == null)
            {
                throw new Exception("参数serviceType（" + serviceType.FullName + ")必须继承IService。");
            }
            // The class name comes from the key with hyphens removed. For example, key "a-b-c"
            // gives MyJobClass_abc in namespace Torlador.Melbetro.DynamicCode. The call arguments
            // are written into the source as literals.
            var code = GenerateCSCode("Torlador.Melbetro.DynamicCode", "MyJobClass_" + key.Replace("-", ""), serviceType, methodName, args);
            // The source is GZip-compressed as UTF-8 and stored as the job code of a CSharp job.
            // NewJob then applies the key checks and either inserts or updates the record.
            return NewJob(key, title, group, schedule, JobCodeType.CSharp, StringHelper.GZipCompressString(code, Encoding.UTF8), manualEnabled);

        }

        /// <summary>
        /// 创建API Job
        /// </summary>
        /// <param name="key">Job键</param>
        /// <param name="title">Job标题</param>
        /// <param name="group">Job分组</param>
        /// <param name="schedule">任务计划（必填）</param>
        /// <param name="url">API地址</param>
        /// <param name="method">请求方式 </param>
        /// <param name="formData">请求数据</param>
        /// <param name="manualEnabled">是否可手工执行</param>
        /// <returns></returns>
        public ITimerJob NewApiJob(string key, string title, string group, ITimerSchedule schedule, string url, string method, JsonObject formData, bool manualEnabled = false)
        {
            // An API job is a service job whose generated code calls ApiRequest on this concrete
            // service type. It passes four arguments: the key, the URL, the method and formData as
            // a string.
            return NewServiceJob(key, title, group, schedule, this.GetType(), "ApiRequest", manualEnabled, key, url, method, formData.ToString());
        }

        /// <summary>
        /// 发送http请求
        /// </summary>
        /// <param name="key"></param>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="formData"></param>
        public void ApiRequest(string key, string url, string method = "GET", string formData = "")
        {
            // The job is read again at run time so the response can be stored on it. A missing key
            // returns without sending anything.
            var job = GetObject<TimerJobModel>(key);
            if (job == null)
            {
                return;
            }
            var request = WebRequest.Create(url);
            // An empty or null method falls back to POST, even though the parameter defaults to
            // GET.
            request.Method = string.IsNullOrEmpty(method) ? "POST" : method;
            request.ContentType = "application/x-www-form-urlencoded";
            // Only POST sends a body. The comparison is made on the uppercased method, so "post"
            // also matches.
            if (request.Method.ToUpper() == "POST")
            {
                // ContentLength is set from the UTF-8 byte count before the request stream is
                // opened, since the length has to be known before writing.
                byte[] data = Encoding.UTF8.GetBytes(formData.ToString());
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
            }
            // Only the response is inside the try. An error while writing the POST body above
            // reaches the caller instead of the job log.
            try
            {
                using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.UTF8))
                {
                    string responseBody = reader.ReadToEnd();

                    // The full response body becomes the job's LastResult and is saved as an
                    // update.
                    job.LastResult = responseBody;
                    job.SetState(ObjectStateType.Update);
                    SaveObject(job);
                }
            }
            catch (Exception e)
            {
                // The log keeps the full exception text. LastResult keeps its earlier value.
                AddJobLog(key, job.Title, $"请求api({url})失败:{e.ToString()}", job.Status);
            }
        }
        /// <summary>
        /// 创建Sql Job
        /// </summary>
        /// <param name="key">Job键</param>
        /// <param name="title">Job标题</param>
        /// <param name="group">Job分组</param>
        /// <param name="schedule">任务计划（必填）</param>
        /// <param name="dBOperator"></param>
        /// <param name="manualEnabled">是否可手工执行</param>
        /// <returns></returns>
        public ITimerJob NewSqlJob(string key, string title, string group, ITimerSchedule schedule, IDBOperator dBOperator, bool manualEnabled = false)
        {
            // Unlike NewJob, which updates an existing key, a duplicate key here throws.
            var job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job != null)
            {
                throw new Exception("该任务已存在,键值(" + key + ")重复。");
            }
            // The schedule is turned into a plan and handed to the database operator, so the
            // database server, not this scheduler, runs the timer.
            dBOperator.ExecuteAt(TimerSchedule.ToPlan(schedule), true);
            var hostIp = GetInternalIP();
            // A SQL job stores no code, because the work lives in the database timer.
            job = new TimerJobModel(key, title, schedule, JobCodeType.Sql, "", false);
            job.Disabled = false;
            // Saved directly as Loaded with RunHostType DBServer. The load poll only takes
            // ComputeServer jobs, so this class never wraps the job in a provider.
            job.Status = LifeStatus.Loaded;
            // The run host IP is the database server's host as reported by the operator's session.
            job.RunHostIP = dBOperator.DbSession.DbService.GetHost();
            job.RunHostType = RunHostType.DBServer;
            job.Group = group;
            job.SetState(ObjectStateType.Create);
            job = SaveObject(job);
            return job;
        }
        /// <summary>
        /// 创建Job
        /// </summary>
        /// <param name="key">Job键</param>
        /// <param name="title">Job标题</param>
        /// <param name="group">Job分组</param>
        /// <param name="schedule">任务计划（必填）</param>
        /// <param name="codeType">代码类型</param>
        /// <param name="code">代码</param>
        /// <param name="manualEnabled">是否可手工执行</param>
        /// <param name="hostType">主机类型</param>
        /// <returns></returns>
        public ITimerJob NewJob(string key, string title, string group, ITimerSchedule schedule, JobCodeType codeType, string code, bool manualEnabled = false, RunHostType hostType = RunHostType.ComputeServer)
        {
            // Keys must be non-empty and at most 40 characters; NewServiceJob's class name is also
            // built from the key.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key), "参数不允许为空。");
            }
            if (key.Length > 40)
            {
                throw new Exception("参数key长度不允许大于40。");
            }
            var now = DateTime.Now.ToLongTimeStamp();
            var hostIp = GetInternalIP();
            // Insert or update by key. A new record gets a creation log entry, written before the
            // record itself is saved.
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                job = new TimerJobModel(key, title, schedule, codeType, code, manualEnabled);
                job.SetState(ObjectStateType.Create);
                AddJobLog(job.Key, job.Title, "Job任务已创建。", job.Status);
            }
            else
            {
                // An existing job keeps its status, binding and other fields; only the title, code
                // type and code are replaced here.
                job.Title = title;
                job.CodeType = codeType;
                job.Code = code.ToString();
                job.SetState(ObjectStateType.Update);
            }
            // The schedule fields are copied onto the record in both the insert and update cases,
            // and so are the group, host type and manual flag.
            job.Interval = schedule.Interval;
            job.Year = schedule.Year;
            job.Month = schedule.Month;
            job.Day = schedule.Day;
            job.IsInterval = schedule.IsInterval;
            job.IsWeek = schedule.IsWeek;
            job.Hour = schedule.Hour;
            job.Minute = schedule.Minute;
            job.Second = schedule.Second;
            job.StartTime = schedule.StartTime;
            job.EndTime = schedule.EndTime;
            job.ManualEnabled = manualEnabled;
            job.RunHostType = hostType;
            job.Group = group;
            SaveObject<TimerJobModel>(job);
            return job;
        }

        /// <summary>
        /// 创建数据库任务操作器
        /// </summary>
        /// <param name="dbSession">数据会话。</param>
        /// <param name="modelType">调用实体类型。</param>
        /// <returns></returns>
        public IDBOperator NewDbJobOperator(IDBSession dbSession, Type modelType)
        {
            // Builds the database operator for the given model type through MyType.
            return MyType.GetDBOperator(dbSession, modelType);
        }

        /// <summary>
        /// 创建数据库任务操作器
        /// </summary>
        /// <typeparam name="T">调用实体类型。</typeparam>
        /// <param name="dbSession">数据会话。</param>
        /// <returns></returns>
        public IDBOperator<T> NewDbJobOperator<T>(IDBSession dbSession) where T : IOperation, new()
        {
            return MyType.GetDBOperator<T>(dbSession);
        }
        /// <summary>
        /// 创建数据库任务操作器
        /// </summary>
        /// <param name="modelType">调用实体类型。</param>
        /// <returns></returns>
        public IDBOperator NewDbJobOperator(Type modelType)
        {
            // Uses the IDBSession registered in ServicesContainer instead of a given session.
            return MyType.GetDBOperator(ServicesContainer.GetService<IDBSession>(), modelType);
        }

        /// <summary>
        /// 创建数据库任务操作器
        /// </summary>
        /// <typeparam name="T">调用实体类型。</typeparam>
        /// <returns></returns>
        public IDBOperator<T> NewDbJobOperator<T>() where T : IOperation, new()
        {
            return MyType.GetDBOperator<T>(ServicesContainer.GetService<IDBSession>());
        }

        /// <summary>
        /// 在调度程序中注册一台主机
        /// </summary>
        /// <param name="notifyFormatUrl">触发任务时发送请求的通知地址的格式。</param>
        /// <param name="isManager">是否管理主机</param>
        public void RegisterHost(string notifyFormatUrl = "", bool isManager = false)
        {
            // The machine's internal IP becomes the host IP and may be used to build the notify
            // URL.
            var hostIp = GetInternalIP();

            var now = DateTime.Now.ToLongTimeStamp();
            // Timestamps are in milliseconds, since the interval in seconds is multiplied by 1000.
            // With HeartingInterval 30, the host expires 30,000 ms after now unless a heartbeat
            // extends it.
            var expire = now + this.HeartingInterval * 1000;
            // The host record is keyed by HostId, so HostId must be set before this call.
            var host = GetObject<TimerJobHostModel>(obj => obj.HostId == HostId);
            if (host == null)
            {
                host = new TimerJobHostModel()
                {
                    HostId = HostId,
                    HostIP = hostIp,
                    ExpireTime = expire,
                    Enabled = true
                };
                host.SetState(ObjectStateType.Create);
            }
            else
            {
                host.ExpireTime = expire;
                host.SetState(ObjectStateType.Update);
            }
            if (string.IsNullOrEmpty(notifyFormatUrl))
            {
                host.NotifyFormatUrl = "";
            }
            else
            {
                host.NotifyFormatUrl = notifyFormatUrl.ToLower().StartsWith("http") ? notifyFormatUrl : ("http://" + hostIp + "/" + notifyFormatUrl.TrimStart('/'));
            }
            // The load weight starts again from zero on every registration.
            host.LoadedWeight = 0;
            host.IsManager = isManager;
            host.LastHeartTime = now;
            SaveObject(host);
            // Host is re-read from the store instead of taken from the saved object, and from here
            // on IsRegisterHost is true.
            this.Host = GetObject<TimerJobHostModel>(obj => obj.HostId == HostId);
            // The timers start only after Host is set, since CreateLoadJobsTimer throws for an
            // unregistered host.
            CreateHostHeartingTimer();
            CreateLoadJobsTimer();
        }

        /// <summary>
        /// 创建主机心跳定时器
        /// </summary>
        private void CreateHostHeartingTimer()
        {
            // The timer is set up on a separate task, so RegisterHost returns without waiting for
            // it.
            new Task(() =>
            {
                if (_heartTimer == null)
                {
                    //主机心跳
                    _heartTimer = new Timer(HeartingInterval * 1000);
                    _heartTimer.Elapsed += new ElapsedEventHandler((source, e) =>
                    {
                        // Each tick finds the host record by this machine's IP, not by HostId.
                        var ip = GetInternalIP();
                        var now = DateTime.Now.ToLongTimeStamp();
                        var expire = now + this.HeartingInterval * 1000;
                        // If the record has been removed from the store, the host registers again
                        // with the current notify URL and manager flag, and the record is then
                        // read a second time.
                        var host = GetObject<TimerJobHostModel>(obj => obj.HostIP == ip);
                        if (host == null)
                        {
                            RegisterHost(Host.NotifyFormatUrl, Host.IsManager);
                            host = GetObject<TimerJobHostModel>(obj => obj.HostIP == ip);
                        }
                        if (host != null)
                        {
                            // The host's expiry moves forward to one interval from now, and the
                            // saved record replaces Host.
                            host.ExpireTime = expire;
                            host.LastHeartTime = now;
                            host.SetState(ObjectStateType.Update);
                            Host = SaveObject(host);

                            // Collects every provider's job for one batch update.
                            var list = new List<TimerJobModel>();
                            // Each loaded job's HostExpireTime moves forward together with the
                            // host's expiry. The load and allocation queries only take jobs whose
                            // HostExpireTime has passed (the load query also sleeping ones), so a
                            // job stays tied to this host while it keeps beating.
                            foreach (var provider in _container.Values)
                            {
                                var job = provider.Job;
                                job.HostExpireTime = expire;
                                ((TimerJobModel)job).SetState(ObjectStateType.Update);
                                list.Add((TimerJobModel)job);
                            }
                            // One batch write saves all loaded jobs with the new expiry.
                            SaveObjects(list.ToArray());
                        }
                    });
                    //设置是否重复触发
                    _heartTimer.AutoReset = true;
                    //设置是否执行System.Timers.Timer.Elapsed事件
                    _heartTimer.Enabled = true;
                }
            }).Start();
        }

        /// <summary>
        /// 创建加载任务定时器
        /// </summary>
        /// <returns></returns>
        private void CreateLoadJobsTimer()
        {
            // A host must be registered before it can poll, since the query below filters on
            // HostId.
            if (!IsRegisterHost)
            {
                throw new Exception("必须先引用RegisterHost注册该主机。");
            }
            Action _fn = () =>
            {
                var _now = DateTime.Now.ToLongTimeStamp();
                // Picks this host's jobs that are within their start and end window, enabled, not
                // closed, of the compute type, and whose previous host binding has expired or that
                // sleep (the heartbeat keeps a sleeping job's binding, so it is woken here).
                // EndTime == 0 means the job has no end.
                var jobs = this.GetObjects<TimerJobModel>(obj => obj.RunHostId == HostId && (obj.EndTime == 0 || obj.EndTime > _now) && obj.StartTime < _now && (obj.HostExpireTime < _now || obj.Status == LifeStatus.Sleep) && obj.Disabled == false && obj.Status != LifeStatus.Closed && obj.RunHostType == RunHostType.ComputeServer);
                // Logs the number of candidates and the poll interval on every poll.
                base.Info($"主机({HostId})加载待执行任务(共：{jobs.Length}条)。[时间间隔:{LoadInterval}秒]");
                foreach (var job in jobs)
                {
                    // A candidate is loaded only if its next run falls inside the next poll
                    // interval plus 10 s. With LoadInterval 60, the window is 70,000 ms: a job due
                    // in 65 s is loaded now, and one due in 2 minutes waits for a later poll.
                    var next = job.GetNextTime(_now);
                    var secs = next - _now;
                    if (secs < 1000 * LoadInterval + 10000)
                    {
                        LoadJob(job);
                    }
                }
            };
            // The poll timer is created on a task and kept in no field, so nothing in this class
            // stops it. Each RegisterHost call reaches this method again.
            new Task(() =>
            {
                var _sec = LoadInterval;
                var timer = new Timer(_sec * 1000);
                timer.Elapsed += new ElapsedEventHandler((source, e) =>
                {
                    _fn();
                });
                //设置是否重复触发
                timer.AutoReset = true;
                //设置是否执行System.Timers.Timer.Elapsed事件
                timer.Enabled = true;
            }).Start();
            // One poll runs straight away on the calling thread, so jobs already due are loaded
            // without waiting a full interval.
            _fn();
        }

        /// <summary>
        /// 发送Job任务通知
        /// </summary>
        /// <param name="key"></param>
        /// <param name="action"></param>
        public void SendJobNotify(string key, JobActionType action)
        {
            // The time is taken on the caller's thread. It is used both for the host expiry check
            // and as the time of every log entry this notification writes.
            var _now = DateTime.Now.ToLongTimeStamp();
            // The work runs on a task the caller never waits on. Failures are only written to the
            // job log and never reach the caller.
            new Task(() =>
            {
                var job = GetObject<TimerJobModel>(obj => obj.Key == key);
                if (job == null)
                {
                    return;
                }
                // A job that no host is bound to cannot be notified.
                if (string.IsNullOrEmpty(job.RunHostId))
                {
                    AddJobLog(job.Key, job.Title, "发送Job通知失败：任务未分配，不可发送通知。", job.Status, _now);
                    return;
                }
                // The owning host must be enabled and not past its expiry; otherwise the
                // notification is dropped with a log entry.
                var host = GetObject<TimerJobHostModel>(obj => obj.HostId == job.RunHostId && obj.Enabled == true && obj.ExpireTime > _now);
                if (host == null)
                {

                    AddJobLog(job.Key, job.Title, "发送Job通知失败：主机(" + job.RunHostId + ")不可用（不存在或已过期）。", job.Status, _now);
                    return;
                }
                if (string.IsNullOrEmpty(host.NotifyFormatUrl))
                {
                    AddJobLog(job.Key, job.Title, "发送Job通知失败：未注册通知地址(NotifyFormatUrl)", job.Status, _now);
                    return;
                }
                // The host's format URL gets the job key as {0} and the action name as {1}.
                var url = string.Format(host.NotifyFormatUrl, key, action.ToString());
                ApiResult result = null;
                var success = true;
                try
                {
                    // HttpGet is called on this service, and any exception it throws is caught
                    // below.
                    result = this.HttpGet(url);
                }
                catch (Exception e)
                {
                    success = false;
                    AddJobLog(job.Key, job.Title, "发送Job通知失败：" + e.Message + "请查看日志。", job.Status, _now);
                    // Besides the job log, the full exception is reported as error S6001.
                    base.Error<ResultCode>(ResultCode.S6001, e.ToString());
                }
                if (success)
                {
                    // The result is written into the log through its string form.
                    AddJobLog(job.Key, job.Title, "发送Job通知成功：" + result, job.Status, _now);
                }
            }).Start();

        }
        /// <summary>
        /// 分配任务
        /// </summary>
        public void AllocateJobs()
        {
            // Allocation needs this host's record to check whether it is a manager.
            if (!IsRegisterHost)
            {
                throw new Exception("必须先引用RegisterHost方法注册该主机。");
            }
            Action _fn = () =>
            {
                var _now = DateTime.Now.ToLongTimeStamp();
                // Only enabled hosts whose expiry lies in the future can receive jobs; with none,
                // nothing is done.
                var hosts = this.GetObjects<TimerJobHostModel>(obj => obj.Enabled == true && obj.ExpireTime > _now);
                if (hosts.Length == 0)
                {
                    return;
                }
                // Sorted by LoadedWeight in ascending order, so index 0 is the least-loaded live
                // host.
                TimerJobHostModel[] sortedHosts = hosts.OrderBy(obj => obj.LoadedWeight).ToArray();
                var myip = GetInternalIP();
                var thisHost = Host;
                // Only a manager host binds jobs. On other hosts the function does nothing, but
                // the hourly timer below is still started.
                if (thisHost.IsManager)
                {
                    // Candidates are enabled, unfixed jobs in Created status whose previous host
                    // binding has expired.
                    var list = this.GetObjects<TimerJobModel>(obj => obj.Status == LifeStatus.Created && obj.Disabled == false && obj.IsFixed == false && obj.HostExpireTime < _now);
                    var logs = new List<TimerJobLogModel>();
                    foreach (var item in list)
                    {
                        // Each candidate is bound to the first host in the sorted list.
                        item.RunHostId = sortedHosts[0].HostId;
                        item.RunHostIP = sortedHosts[0].HostIP;
                        // The job's host expiry is set to the target host's expiry, so the
                        // allocation query skips the job until that time passes.
                        item.HostExpireTime = sortedHosts[0].ExpireTime;
                        item.SetState(ObjectStateType.Update);
                        var log = new TimerJobLogModel()
                        {
                            Log = "将该Job分配给主机:" + item.RunHostId,
                            JobTitle = item.Title,
                            Type = LogType.Job,
                            Status = item.Status.ToString(),
                            HostId = myip,
                            JobId = item.Key
                        };
                        log.SetState(ObjectStateType.Create);
                        logs.Add(log);
                        sortedHosts = sortedHosts.OrderBy(obj => obj.LoadedWeight).ToArray();
                    }
                    // Bindings are saved before any load or notify, so a notified host reads the
                    // job with its new RunHostId.
                    SaveObjects(list);
                    foreach (var item in list)
                    {
                        // Jobs bound to this host are loaded in-process; all others are passed to
                        // their host by an HTTP notification.
                        if (item.RunHostId == thisHost.HostId)
                        {
                            LoadJob(item);
                        }
                        else
                        {
                            SendJobNotify(item.Key, JobActionType.Load);
                        }
                    }
                    // The allocation log records are written after the jobs have been loaded or
                    // sent.
                    SaveObjects(logs.ToArray());
                }
            };
            // One allocation runs at once on the calling thread, then repeats each hour.
            _fn();
            new Task(() =>
            {
                //一小时巡检一次，重新分配失效任务
                var _sec = 60 * 60;
                var timer = new Timer(_sec * 1000);

                timer.Elapsed += new ElapsedEventHandler((source, e) =>
                {
                    _fn();
                });
                //设置是否重复触发
                timer.AutoReset = true;
                //设置是否执行System.Timers.Timer.Elapsed事件
                timer.Enabled = true;
            }).Start();
        }

        /// <summary>
        /// 分配任务
        /// </summary>
        /// <param name="key">任务键值</param>
        /// <param name="hostId">主机Id</param>
        /// <param name="isFixed">指定后不允许再分配</param>
        public void AllocateJob(string key, string hostId, bool isFixed = true)
        {
            // Binding by key throws when the key is unknown.
            var job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            AllocateJob(job, hostId, isFixed);
        }
        protected void AllocateJob(ITimerJob job, string hostId, bool isFixed = true)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job), "参数job不允许为null。");
            }
            // The binding itself is done by the job's BindHost with the fixed flag. AllocateJobs
            // only takes jobs whose IsFixed is false.
            job.BindHost(hostId, isFixed);
        }

        /// <summary>
        /// 注册指定的任务(只负责本机负载的任务)
        /// </summary>
        /// <param name="key">任务键值</param>
        public void LoadJob(string key)
        {
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            // A disabled job is not loaded; the refusal is logged.
            if (job.Disabled)
            {
                AddJobLog(key, job.Title, "Job被禁用，加载失败。", job.Status);
                return;
            }
            // An EndTime of 0 means no end. A past EndTime closes the job instead of loading it.
            if (job.EndTime > 0 && job.EndTime < DateTime.Now.ToLongTimeStamp())
            {
                job.SetClosed($"任务已失效");
                return;
            }
            // Jobs bound to other hosts are ignored silently here. The overload taking a job sends
            // them a notification instead.
            if (job.RunHostId == HostId)
            {
                var _now = DateTime.Now.ToLongTimeStamp();
                var next = job.GetNextTime(_now);
                var secs = next - _now;
                // Uses the same window as the load poll: next run within LoadInterval plus 10 s.
                if (secs < 1000 * LoadInterval + 10000)
                {
                    LoadJob(job);
                }
            }
        }

        /// <summary>
        /// 注册指定的任务(只负责本机负载的任务)
        /// </summary>
        /// <param name="job">Job任务</param>
        protected void LoadJob(ITimerJob job)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job), "参数job不允许为null。");
            }
            if (!IsRegisterHost)
            {
                throw new Exception("必须先引用RegisterHost注册该主机。");
            }
            // A disabled job is never started. If a provider for it is already running, an unload
            // is attempted.
            if (job.Disabled)
            {
                if (_container.ContainsKey(job.Key))
                {
                    UnloadJob(job, "Job已禁用。");
                }
                return;
            }

            if (_container.ContainsKey(job.Key))
            {
                if (job.Status == LifeStatus.Closed)
                {
                    UnloadJob(job, "任务已关闭。");
                    return;
                }
                // A sleeping job keeps its provider in _container, so loading it again restarts
                // that provider instead of making a new one.
                if (job.Status == LifeStatus.Sleep)
                {
                    _container[job.Key].Start();
                    return;
                }
                // Any other status on an already-loaded job leaves the provider as it is.
                return;
            }
            // An expired job is logged with its start and end times and is not loaded.
            if (job.EndTime > 0 && job.EndTime < DateTime.Now.ToLongTimeStamp())
            {
                AddJobLog(job.Key, job.Title, $"Job已过期（{job.StartTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")}-{job.EndTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")}），无法加载。", job.Status);
                return;
            }
            var host = (TimerJobHostModel)this.Host;
            // A job bound to another host is handed to that host through a Load notification.
            if (job.RunHostId != host.HostId)
            {
                SendJobNotify(job.Key, JobActionType.Load);
                return;
            }
            // One provider per job key. Its handlers below update the job's state in the store
            // around each run.
            JobProvider timer = new JobProvider(job);
            timer.OnBeforeRun += (sender, e) =>
            {
                JobProvider prd = ((JobProvider)sender);
                // Before each run, the job is marked as running on this machine's IP.
                prd.Job.SetRunning(this.GetInternalIP());
            };
            timer.OnAfterRun += (sender, rs) =>
            {
                JobProvider prd = ((JobProvider)sender);
                var _job = prd.Job;
                // The result text is "null" when there is no result, the data's text on success,
                // and the message on failure. The status is Success only for a non-null successful
                // result.
                _job.SetCompleted(rs == null ? "null" : rs.Success ? rs.Data.ToString() : rs.Message, rs != null && rs.Success ? ProcessStatus.Success : ProcessStatus.Failure);
                var _now = DateTime.Now.ToLongTimeStamp();
                var next = _job.GetNextTime(_now);
                // A next time later than now means the plan has further runs; otherwise the job is
                // unloaded and then closed.
                if (next > _now)
                {
                    var secs = next - _now;
                    // With LoadInterval 60, a next run 300 s away puts the job to sleep and stops
                    // the provider, and a later load poll wakes it. A run 30 s away keeps the
                    // provider running and is only logged.
                    if (secs > LoadInterval * 1000)
                    {
                        _job.SetSleep($"本次计划执行完,距下次执行还剩：{secs / 1000}秒。");
                        prd.Stop("Job本次计划执行完,进入休眠等待。");
                    }
                    else
                    {
                        AddJobLog(job.Key, job.Title, $"本次计划执行完，距下次执行还剩:{(secs / 1000)}秒。", job.Status);
                    }
                }
                else
                {
                    UnloadJob(_job, "所有计划执行完。");
                    _job.SetClosed("所有计划执行完");
                }
            };
            timer.OnAfterClosed += (sender, e) =>
            {
                var _job = ((JobProvider)sender).Job;
                // A provider that closes during a run is kept. Unloading it then would remove a
                // job that is still running. One that UnloadJob has removed is unloaded already.
                if (_job.Status != LifeStatus.Runing && _container.ContainsKey(_job.Key))
                {
                    UnloadJob(_job, "定时器已关闭。");
                }
            };

            // The job is marked loaded with the host's current expiry as its binding.
            job.SetLoaded(host.ExpireTime);
            // The provider's weight is added to the host's LoadedWeight and saved, which affects
            // where AllocateJobs sends later jobs.
            host.LoadedWeight += timer.Weight;
            host.SetState(ObjectStateType.Update);
            SaveObject(host);
            // Add on the dictionary throws for a key that is already present; the ContainsKey
            // branch above returns before this point for loaded keys.
            _container.Add(timer.Key, timer);
            timer.Start();
        }
        /// <summary>
        /// 卸载指定的Job(只负责本机负载的Job)
        /// </summary>
        /// <param name="key">任务键值</param>
        /// <param name="reason">原因</param>
        public void UnloadJob(string key, string reason)
        {
            // Unloading by key throws when the key is unknown.
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            UnloadJob(job, reason);
        }
        /// <summary>
        /// 卸载指定的Job(只负责本机负载的Job)
        /// </summary>
        /// <param name="job">任务</param>
        /// <param name="reason">原因</param>
        protected void UnloadJob(ITimerJob job, string reason)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job), "参数job不允许为null。");
            }
            // Closed jobs are skipped, so DisableJob and the completion handler unload a job before
            // they close it.
            if (job.Status == LifeStatus.Closed)
            {
                return;
            }
            // A job bound to another host is passed to that host as an UnLoad notification.
            if (job.RunHostId != this.HostId)
            {
                SendJobNotify(job.Key, JobActionType.UnLoad);
                return;
            }
            var log = "";
            // Unloading is allowed only in these statuses or for a disabled job. Loaded and
            // running jobs are refused, and the refusal is logged together with the reason.
            if (job.Status == LifeStatus.Created
              || job.Status == LifeStatus.Completed
              || job.Status == LifeStatus.Closed
              || job.Status == LifeStatus.Sleep
              || job.Disabled
             )
            {
                // The host record is read fresh from the store before its weight is lowered.
                var host = GetObject<TimerJobHostModel>(obj => obj.HostId == this.HostId);
                if (host != null)
                {
                    // The weight given back is the job's GetWeight; loading added the provider's
                    // Weight, which is the same job's GetWeight (the job is its plan).
                    host.LoadedWeight -= job.GetWeight();
                    host.SetState(ObjectStateType.Update);
                    SaveObject(host);
                }
                if (_container.ContainsKey(job.Key))
                {
                    JobProvider timer = _container[job.Key];
                    // The provider is removed before it is closed and disposed, so its close
                    // handler finds no entry and gives back no weight a second time.
                    _container.Remove(job.Key);
                    timer.Close("Job任务已卸载，关闭驱动。");

                    timer.Dispose();
                }
                // The log names the reason and this host.
                log = "Job任务已卸载：" + reason + "。主机(" + HostId + ")";
                AddJobLog(job.Key, job.Title, log, job.Status);
            }
            else
            {
                log = "卸载Job失败：Job状态为【" + job.Status.ToString() + "】，禁用标志为【" + (job.Disabled ? "是" : "否") + "】，不允许卸载。主机(" + HostId + ")--" + reason;
                AddJobLog(job.Key, job.Title, log, job.Status);
            }
        }

        /// <summary>
        /// 设置定时任务的时间计划
        /// </summary>
        /// <param name="key">任务键值</param>
        /// <param name="schedule">任务计划</param>
        public void SetJobSchedule(string key, ITimerSchedule schedule)
        {
            // Looked up with the key overload of GetObject.
            var job = GetObject<TimerJobModel>(key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            // Closed and disabled jobs keep their old schedule without any message.
            if (job.Status == LifeStatus.Closed)
            {
                return;
            }
            if (job.Disabled)
            {
                return;
            }
            // The new schedule is saved only for jobs with no end (EndTime 0) or an end still in
            // the future.
            if (job.EndTime == 0 || job.EndTime > DateTime.Now.ToLongTimeStamp())
            {
                job.SetSchedule(schedule);
                job.SetState(ObjectStateType.Update);
                this.SaveObject(job);
                if (job.Status == LifeStatus.Loaded)
                {
                    // A loaded job is unloaded and loaded again so it picks up the new schedule.
                    // UnloadJob refuses the Loaded status, so the job is set back to Created first:
                    // the old provider goes, and LoadJob makes one on the new schedule.
                    job.Status = LifeStatus.Created;
                    UnloadJob(job, "执行计划发生变化，需重新加载。");
                    // The provider was removed by the unload, so LoadJob builds a new one, or
                    // notifies the owner if the job is bound to another host.
                    LoadJob(job);
                }
            }
        }
        /// <summary>
        /// 为任务关联直接引用关系
        /// </summary>
        /// <param name="key">任务键值</param>
        /// <param name="refers">引用关系（资源名称集合）</param>
        public void SetJobRefers(string key, params string[] refers)
        {
            var job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            // References can be set only while the job is in Created status; otherwise the refusal
            // is logged.
            if (job.Status != LifeStatus.Created)
            {
                var log = "操作失败：Job状态为【" + job.Status.ToString() + "】，禁用标志为【" + (job.Disabled ? "是" : "否") + "】，无法设置引用资源。";
                AddJobLog(job.Key, job.Title, log, job.Status);
                return;
            }
            // The resource names are stored joined by commas: ("a", "b") gives "a,b", and no names
            // give an empty string.
            job.ReferString = string.Join(",", refers);
            job.SetState(ObjectStateType.Update);
            this.SaveObject(job);
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="key">任务键值</param>
        public object ExecuteJob(string key)
        {
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            var title = "";
            
            if (!string.IsNullOrEmpty(job.Title))
            {
                title = job.Title;
            }
            // Before anything runs, the job must be enabled and allowed to run by hand, and must
            // not be Loaded, Closed, Completed or Runing.
            if (job.Disabled)
            {
                throw new Exception("该Job已禁用，不可手动执行。");
            }
            if (!job.ManualEnabled)
            {
                throw new Exception("该Job不允许手动执行。");
            }
            if (job.Status == LifeStatus.Loaded)
            {
                throw new Exception($"该Job状态为【已加载】，不可手动执行。");
            }
            if (job.Status == LifeStatus.Closed)
            {
                throw new Exception($"该Job状态为【已关闭】，不可手动执行。");
            }
            if (job.Status == LifeStatus.Completed)
            {
                throw new Exception($"该Job状态为【已完成】，不可手动执行。");
            }
            if (job.Status == LifeStatus.Runing)
            {
                throw new Exception($"该Job状态为【正在执行】，不可手动执行。");
            }
            // A job without a local provider is loaded first. If LoadJob only notifies another
            // host, no provider is added and null is returned.
            if (!_container.ContainsKey(key))
            {
                LoadJob(job);
            }
            object rs = null;
            if (_container.ContainsKey(key))
            {
                // The run goes through the provider, and its return value is passed back to the
                // caller.
                rs = _container[key].Execute();
            }
            return rs;
        }
        /// <summary>
        /// 启用Job
        /// </summary>
        /// <param name="key">任务键值</param>
        public void EnableJob(string key)
        {
            // Uses the IDBSession registered in ServicesContainer as the target session.
            var targetDbSession = ServicesContainer.GetService<IDBSession>();
            EnableJob(targetDbSession, key);
        }

        /// <summary>
        /// 禁用（停用）Job
        /// </summary>
        /// <param name="key">任务键值</param>
        public void DisableJob(string key)
        {
            // Uses the IDBSession registered in ServicesContainer as the target session.
            var targetDbSession = ServicesContainer.GetService<IDBSession>();
            DisableJob(targetDbSession, key);
        }
        /// <summary>
        /// 卸载指定的Job(只负责本机负载的Job)
        /// </summary>
        /// <param name="targetDbSession">目标数据库会话。</param>
        /// <param name="key">任务键值</param>
        /// <param name="reason">原因</param>
        public void UnloadJob(IDBSession targetDbSession, string key, string reason)
        {
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            // Database jobs are removed by dropping their timer in the target session, and the
            // record is left as it is.
            if (job.RunHostType == RunHostType.DBServer)
            {
                targetDbSession.DropTimer(key);
                return;
            }
            UnloadJob(job, reason);
        }

        /// <summary>
        /// 启用Job
        /// </summary>
        /// <param name="targetDbSession">目标数据库会话。</param>
        /// <param name="key">任务键值</param>
        public void EnableJob(IDBSession targetDbSession, string key)
        {
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            // The flag is saved before the database timer is switched on or the job is loaded.
            job.Disabled = false;
            SaveObject<TimerJobModel>(job);
            if (job.RunHostType == RunHostType.DBServer)
            {
                targetDbSession.SetTimerEnable(key, true);
            }
            else
            {
                long _now = DateTime.Now.ToLongTimeStamp();
                var next = job.GetNextTime(_now);
                // A compute job is loaded at once only if its next run is less than one hour
                // (3,600,000 ms) away. Otherwise nothing is loaded here.
                if ((next - _now) < 1000 * 60 * 60)
                {
                    LoadJob(job);
                }
            }
        }

        /// <summary>
        /// 禁用（停用）Job
        /// </summary>
        /// <param name="targetDbSession">目标数据库会话。</param>
        /// <param name="key">任务键值</param>
        public void DisableJob(IDBSession targetDbSession, string key)
        {
            TimerJobModel job = GetObject<TimerJobModel>(obj => obj.Key == key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }
            // The flag is saved before the database timer is switched off or the job is unloaded.
            job.Disabled = true;
            SaveObject<TimerJobModel>(job);
            if (job.RunHostType == RunHostType.DBServer)
            {
                targetDbSession.SetTimerEnable(key, false);
            }
            else
            {
                // Unloaded before it is set to Closed, since UnloadJob returns early on Closed.
                UnloadJob(job, "任务被禁用");
                job.SetClosed("任务已禁用");
            }
        }



        /// <summary>
        /// 添加Job日志
        /// </summary>
        /// <param name="jobKey"></param>
        /// <param name="jobTitle"></param>
        /// <param name="log"></param>
        /// <param name="time"></param>
        /// <param name="status"></param>
        public void AddJobLog(string jobKey, string jobTitle, string log, LifeStatus status, long time = 0)
        {

            // Each call stores one new log record. A time of 0 means now, and an empty title is
            // stored as a fixed placeholder. HostId and this machine's IP are recorded with every
            // entry.
            var logModel = new TimerJobLogModel()
            {
                LogTime = time == 0 ? DateTime.Now.ToLongTimeStamp() : time,
                Log = log,
                Type = LogType.Job,
                JobTitle = string.IsNullOrEmpty(jobTitle) ? "无标题" : jobTitle,
                Status = status.ToString(),
                HostId = HostId,
                HostIp = GetInternalIP(),
                JobId = jobKey
            };
            logModel.SetState(ObjectStateType.Create);
            SaveObject(logModel);
        }

        /// <summary>
        /// 添加Timer日志
        /// </summary>
        /// <param name="jobKey"></param>
        /// <param name="jobTitle"></param>
        /// <param name="log"></param>
        /// <param name="time"></param>
        /// <param name="status"></param>
        public void AddTimerLog(string jobKey, string jobTitle, string log, TimerStatus status, long time = 0)
        {
            // Same as AddJobLog, but typed as a provider log, with the timer status stored in both
            // Status and Remark.
            var logModel = new TimerJobLogModel()
            {
                LogTime = time == 0 ? DateTime.Now.ToLongTimeStamp() : time,
                Log = log,
                Type = LogType.Provider,
                JobTitle = string.IsNullOrEmpty(jobTitle) ? "无标题" : jobTitle,
                Status = status.ToString(),
                HostId = HostId,
                HostIp = GetInternalIP(),
                JobId = jobKey,
                Remark = status.ToString()
            };
            logModel.SetState(ObjectStateType.Create);
            SaveObject(logModel);
        }

        private static string ToCodeString(string value)
        {
            // Backslashes are escaped first, so the backslashes added for quotes, CR and LF are
            // not doubled. The result is wrapped in quotes: a"b becomes "a\"b".
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }

        /// <summary>
        /// Builds C# source text for a class with one Exe method that resolves the service from
        /// ServicesContainer and invokes the method by name with fixed arguments. NewServiceJob
        /// stores this text, compressed, as the job code.
        /// </summary>
        protected string GenerateCSCode(string nameSpace, string className, Type serviceType, string methodName, params object[] args)
        {
            var code = new StringBuilder();
            code.Append("using System;");
            code.Append(Environment.NewLine);
            code.Append("using Torlador.Melbetro.Core;");
            code.Append(Environment.NewLine);
            code.Append("namespace " + nameSpace);
            code.Append(Environment.NewLine);
            code.Append("{");
            code.Append(Environment.NewLine);
            code.Append("    public class " + className);
            code.Append(Environment.NewLine);
            code.Append("    {");
            code.Append(Environment.NewLine);
            code.Append("         public object Exe()");
            code.Append(Environment.NewLine);
            code.Append("         {");
            code.Append(Environment.NewLine);
            var sb = new StringBuilder();
            // Each argument is written as a source literal, with a comma placed before each one.
            foreach (var item in args)
            {
                sb.Append(",");
                if (item == null)
                {
                    sb.Append("null");
                    continue;
                }
                // A DateTime becomes a DateTime.Parse call on its "yyyy-MM-dd HH:mm:ss" text, so
                // fractions of a second are not kept.
                if (item is DateTime)
                {
                    DateTime dt = (DateTime)item;
                    sb.Append("DateTime.Parse(\"" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "\")");
                    continue;
                }
                var type = item.GetType();
                if (type == typeof(string))
                {
                    sb.Append(ToCodeString(item.ToString()));
                }
                else if (type.IsEnum)
                {
                    // An enum value is written as its type's full name plus the member name.
                    sb.Append(type.FullName + "." + item.ToString() + "");
                }
                else if (type.IsArray)
                {
                    // An array becomes "new T[]{...}", built from the array type's full name.
                    // Strings inside it are quoted and other elements use ToString.
                    var arr = (Array)item;
                    StringBuilder elementsCode = new StringBuilder("");
                    foreach (var x in arr)
                    {
                        elementsCode.Append(",");
                        if (x == null)
                        {
                            elementsCode.Append("null");
                            continue;
                        }
                        if (x is string)
                        {
                            elementsCode.Append(ToCodeString(x.ToString()));
                            continue;
                        }
                        elementsCode.Append(x.ToString());
                    }
                    sb.Append("new " + type.FullName + "{" + elementsCode.ToString().Trim(',') + "}");
                }
                else
                {
                    // Any other value is written through ToString as it stands.
                    sb.Append(item.ToString());
                }
            }
            // Trim removes the leading comma. Arguments ("k", 5, null) give: var _args = new
            // object[] { "k",5,null };
            code.Append("              var _args = new object[] { " + sb.ToString().Trim(',') + " };");
            code.Append(Environment.NewLine);
            code.Append("             object rs = null;");
            code.Append(Environment.NewLine);
            // Inside Exe, the service type is named with typeof, and the null check makes Exe
            // return null in that case.
            code.Append("             var type = typeof(" + serviceType.FullName + ");if(type==null){ return rs;} ");
            code.Append(Environment.NewLine);

            // The service is resolved from ServicesContainer with two empty string arguments. The
            // next lines throw a message naming the type if none is found.
            code.Append("             IService s = Torlador.Melbetro.ServicesContainer.GetService(type,\"\", \"\");");
            code.Append(Environment.NewLine);
            code.Append("             if(s == null)");
            code.Append(Environment.NewLine);
            code.Append("             {");
            code.Append(Environment.NewLine);
            code.Append("                 throw new System.Exception(\"未找到服务【" + serviceType + "】，确认服务已注册。\");");
            code.Append(Environment.NewLine);
            code.Append("              }");
            code.Append(Environment.NewLine);
            // The method name is written between quotes as it stands and called through the
            // service's Invoke.
            code.Append("              rs = s.Invoke(\"" + methodName + "\", _args);");
            code.Append(Environment.NewLine);
            // After the invoke, the exception service registered in ServicesContainer has its
            // Handle method called before the result is returned.
            code.Append("              ServicesContainer.GetService<Torlador.Melbetro.Exception.IExceptionService>(null).Handle();");
            code.Append(Environment.NewLine);
            code.Append("              return rs;");
            code.Append(Environment.NewLine);
            code.Append("       }");
            code.Append(Environment.NewLine);
            code.Append("     }");
            code.Append(Environment.NewLine);
            code.Append("}");
            code.Append(Environment.NewLine);
            return code.ToString();
        }
    }
}
