using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Job.Services
{
    using Exception = System.Exception;
    /// <summary>
    /// 定时Job主服务类
    /// </summary>
    public class TimerHostService : BaseService, ITimerHostService
    {
        #region 属性、字段
        // Job运行宿主服务
        IJobHostAdapterService _adapterService = null;
        /// <summary>
        /// 服务生命周期（测试服务友好）
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.Singleton;
            }
        }

        /// <summary>
        /// Job主机编号
        /// </summary>
        public string HostKey { get; set; }

        /// <summary>
        /// 主机IP地址
        /// </summary>
        public string HostIp { get; set; }

        /// <summary>
        /// 主机实例对象
        /// </summary>
        public ITimerHost Host { get; private set; }

        /// <summary>
        /// 是否已注册主机
        /// </summary>
        public bool IsRegisterHost
        {
            get
            {
                return Host != null;
            }
        }

        /// <summary>
        /// 分配任务的间隔时间(秒)
        /// </summary>
        public int IntervalForLoadJob { get; private set; } = 300;

        /// <summary>
        /// 主机心跳间隔时间。
        /// </summary>
        /// <value>单位/秒</value>
        public int IntervalForHearting { get; private set; } = 180;

        private Dictionary<string, Type> _providersMapping = new Dictionary<string, Type>();

        private Dictionary<string, IJobWorker> _workersMapping = new Dictionary<string, IJobWorker>();
        #endregion

        /// <summary>
        /// 初始化TimerHostService实例
        /// </summary>
        /// <param name="hostKey">Job主机Key，保证唯一</param>
        /// <param name="adapterService">适配器服务</param>
        public TimerHostService(string hostKey, IJobHostAdapterService adapterService) : base(false)
        {
            _adapterService = adapterService;

#pragma warning disable CS8620
            HostIp = SysMonitor.GetInternalIp(true)[0];
#pragma warning restore CS8620
            HostKey = hostKey;
        }


        /// <summary>
        /// 成功注册JOB主机,并绑定服务
        /// </summary>
        public async Task<ITimerHost> RegisterHost()
        {
            var host = await _adapterService.HostRegister(null);

            BindHost(host);
            _adapterService.AddHostLog(Log.LogLevel.Information, "Job主机已注册成功");
            return host;
        }


        public void BindHost(ITimerHost host)
        {
            Host = host;
            IntervalForHearting = host.HeartingInterval;
            IntervalForLoadJob = host.LoadJobInterval;
        }

        /// <summary>
        /// 添加Job工作类型，自动加载该任务
        /// </summary>
        /// <typeparam name="T">继承ITimer的驱动类型</typeparam>
        /// <returns></returns>
        public void AddJobWorker<T>() where T : IJobWorker, new()
        {
            var worker = new T();
            var provider = worker.ProviderType;
            var providerCtl = provider.BaseType.GetGenericArguments()[0];

            if (provider.GetConstructor(Array.Empty<Type>()) == null)
            {
                throw new Exception("类型" + provider.FullName + "必须包含无参构造函数()");
            }

            if (!_providersMapping.ContainsKey(providerCtl.FullName))
            {
                _providersMapping.Add(providerCtl.FullName, provider);
            }

            _workersMapping.Add(typeof(T).FullName, worker);

            // 加载Job
            var jobtask = LoadJobWorker(worker);

            if (jobtask != null)
            {
                // 保存Job任务配置
                var jobs = new[] { jobtask };
                _adapterService.HostJobsRegister(null, jobs);
            }
        }

        /// <summary>
        /// 加载指定的Worker到服务
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        ITimerJob LoadJobWorker(IJobWorker worker)
        {
            var jobActionService = GetService<ITimerJobActionService>();
            var now = DateTime.Now.ToLongTimeStamp();
            var next = GetNextTime(now, worker.GetSchedule());

            var task = worker.GetTimerJob();
            if (task != null)
            {
                LogInfo(ResultCode.LoadJobWorker, LogSource.TimerHost,
                        $"加载任务({task.Title})\r\n" +
                        $"{"".PadRight(50, ' ')}=====>{worker.GetSchedule().ToString()}。下次执行时间:{next.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")};\r\n" +
                        $"{"".PadRight(50, ' ')}=====> 主机:{HostKey}({HostIp})");

                jobActionService.PutJobToQueue(task, JobActionType.Load, "按计划加载");
            }
            return task;
        }

        /// <summary>
        /// 添加Job驱动类型
        /// </summary>
        /// <typeparam name="T">继承ITimer的驱动类型</typeparam>
        /// <returns></returns>
        public void AddJobProvider<T>() where T : ITimerProvider
        {
            var provider = typeof(T);
            var proposerCtl = provider.BaseType.GetGenericArguments()[0];
            if (provider.GetConstructor(Array.Empty<Type>()) == null)
            {
                throw new Exception("类型" + provider.FullName + "必须包含无参构造函数()");
            }

            if (!_providersMapping.ContainsKey(proposerCtl.FullName))
            {
                _providersMapping.Add(proposerCtl.FullName, provider);
            }
        }

        /// <summary>
        /// 获取所有Job驱动
        /// </summary>
        /// <returns>返回结果为Job任务驱动类型定义数组。</returns>
        /// <example>
        /// foreach (var item in client.GetAllJobProviders)
        /// {
        ///   var provider = item.AssemblyQualifiedName;
        /// }
        /// </example>
        public Type[] GetAllJobProviders()
        {
            return _providersMapping.Values.ToArray();
        }

        /// <summary>
        /// 已加载的Job工作列表
        /// </summary>
        /// <returns></returns>
        public IJobWorker[] GetJobWorkerList()
        {
            return _workersMapping.Values.ToArray().ToArray();
        }


        /// <summary>
        /// 获取所有Job任务
        /// </summary>
        /// <returns>Job任务列表</returns>
        public async Task<ITimerJob[]> GetRemoteJobList()
        {
            var dataSource = GetService<IJobHostAdapterService>();
            return await dataSource.GetRemoteJobs(null);
        }

        /// <summary>
        /// 加载远程Job任务
        /// </summary>
        public async Task LoadRemoteJobs()
        {
            var jobActionService = GetService<ITimerJobActionService>();
            var _now = DateTime.Now.ToLongTimeStamp();
            var jobtasks = await GetRemoteJobList();

            LogInfo(ResultCode.LoadRemoteJobs, LogSource.TimerHost, $"主机:{HostKey}({HostIp});同步任务配置(共：{jobtasks.Length}条)。[时间间隔:{IntervalForLoadJob}秒]");
            foreach (var job in jobtasks)
            {
                int spaceTime = 1000 * IntervalForLoadJob + 10000;
                var schedRemote = job.GetSchedule();
                if ((GetNextTime(_now, schedRemote) - _now) < spaceTime)
                {
                    jobActionService.PutJobToQueue(job, JobActionType.Load, "按计划加载");
                }
            }
        }

        /// <summary>
        /// 根据Job任务与调度，加载对应Job的驱动程序。
        /// </summary>
        /// <param name="job">Job任务</param>
        /// <returns>返回创建驱动的实例对象，如果未创建成功，返回null</returns>
        public ITimerProvider GetTimerProvider(ITimerJob job, ITimerSchedule schedule)
        {
            ITimerProvider scheduler = null;
            Type provider = null;

            try
            {
                _providersMapping.TryGetValue(job.ContentType, out provider);

                if (provider != null)
                {
                    scheduler = (ITimerProvider)Activator.CreateInstance(provider);

                    scheduler.Bind(job, schedule);
                }
                else
                {
                    _adapterService.AddHostLog(Log.LogLevel.Critical, "创建Job驱动程序失败，任务(类型" + job.ContentType + ")未找到注册的驱动；Job：" + job.JobKey);
                }
            }
            catch (Exception ex)
            {
                _adapterService.AddHostLog(Log.LogLevel.Critical, "创建Job驱动程序失败,发生异常:" + ex.Message + "；Job:" + job.JobKey);
            }

            return scheduler;
        }

        /// <summary>
        /// 获取NextTime
        /// </summary>
        public long GetNextTime(long current, ITimerSchedule schedule)
        {
            return schedule.GetNextTime(current);
        }

        public override IMonitorInfo GetMonitorInfo() => null;
    }

}
