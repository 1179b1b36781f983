using System.Reflection;
using Microsoft.Extensions.Configuration;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    using Exception = System.Exception;
    /// <summary>
    /// Job主机服务
    /// </summary>
    public class HostedApp
    {
        // Job客户端主服务
        private IJobHostAdapterService _clientService = null;
        // Job管理服务
        private ITimerHostService _hostService = null;
        /// <summary>
        /// 主机服务标志(为避免多次执行)
        /// </summary>
        public bool IsStarted { get; private set; } = false;

        /// <summary>
        /// 主机是否已注册
        /// </summary>
        public bool IsRegister
        {
            get
            {
                return (_hostService != null) && _hostService.IsRegisterHost;
            }
        }

        /// <summary>
        /// Job主机Key。
        /// </summary>
        /// <remarks>
        /// 1、优先级StartAsync参数adapterService中指定的HostKey；
        /// 2、其次取系统config设置的compName；
        /// 3、最后使用主机名（Environment.MachineName）。
        /// </remarks>
        public string HostKey { get; private set; } = SysMonitor.GetHostKey();

        /// <summary>
        /// 初始化HostedApp实例
        /// </summary>
        private HostedApp()
        {
        }
        
        /// <summary>
        /// 启动实例
        /// </summary>
        /// <param name="adapterService">数据适配服务，必须</param>
        public async Task StartAsync(IJobHostAdapterService adapterService, CancellationToken stoppingToken)
        {
            if (adapterService == null)
            {
                throw new ArgumentNullException(nameof(adapterService));
            }

            if (!string.IsNullOrEmpty(adapterService.HostKey))
            {
                HostKey = adapterService.HostKey;
            }

            _clientService = adapterService;
            _hostService = new Services.TimerHostService(HostKey, adapterService);

            ServicesContainer.AddServices(new IService[] {
                adapterService,
                new Services.TimerJobActionExecutorService(adapterService),
                _hostService
            });
            await new HostedServices.HostHeartingHostedWorker().StartAsync(stoppingToken);
            await new HostedServices.RemoteTimerJobLoadWorker().StartAsync(stoppingToken);
            await new HostedServices.JobActionExecutorHostedWorker().StartAsync(stoppingToken);


            IsStarted = true;
        }

        /// <summary>
        /// 添加Job驱动类型
        /// </summary>
        /// <typeparam name="T">继承TimerProvider的驱动类型</typeparam>
        /// <returns></returns>
        public void AddJobProvider<T>() where T : ITimerProvider
        {
            _hostService.AddJobProvider<T>();
        }

        /// <summary>
        /// 添加Job工作类型
        /// </summary>
        /// <typeparam name="T">继承JobWorker的工作类型</typeparam>
        /// <returns></returns>
        public void AddJobWorker<T>() where T : IJobWorker, new()
        {
            _hostService.AddJobWorker<T>();
        }

        /// <summary>
        /// 发送Job操作通知
        /// </summary>
        public void SendJobNotice(string key, JobClientNoticeType action, string text)
        {
            if (_clientService == null)
            {
                throw new Exception("使用HostedApp功能前，必须先调用HostedApp方法Start");
            }

            _clientService.SendJobNotice(null, key, action, text);
        }


        #region 只读属性
        /// <summary>
        /// 可用的Job任务驱动
        /// </summary>
        public object[] GetAllJobProviders()
        {
            var jobs = _hostService.GetAllJobProviders()
                .Select(p =>
                {
                    var jobAttr = p.GetCustomAttribute<MyClassAttribute>();
                    var jobDesc = jobAttr?.Description;

                    var contentAttr = p.BaseType.GetCustomAttribute<MyClassAttribute>();
                    var contentType = p.BaseType.GenericTypeArguments[0].FullName;
                    var contentDesc = contentAttr?.Description;
                    return new
                    {
                        Title = p.FullName,
                        Desc = jobDesc,
                        ContentType = contentType,
                        ContentDesc = contentDesc
                    };
                })
                .ToArray();


            return jobs;
        }

        #endregion

        /// <summary>
        /// 主机服务（为单例模式设计）
        /// </summary>
        public static HostedApp Instance { get; private set; } = new HostedApp();
    }
}
