/*
 * Hosts a web API as one process-wide application object on the .NET generic host. Create makes
 * the single instance and a default host builder. The constructor registers exception, AOP,
 * template and cache services in ServicesContainer and adds the named cache channels to the
 * channel hub. Build hooks the web host's service configuration; when the host is built, that hook
 * copies environment and configuration, mirrors ServicesContainer services into the
 * IServiceCollection and registers hosted services. Run must follow Build: it adds the Startup
 * type, builds the host, starts plugin initialisation and MyType caching through InitialConfig,
 * then blocks in host.Run; static helpers route cache operations to channels by name.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.WebApi.AOP;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// WebApi应用类
    /// </summary>
    public class WebApplication : ApplicationBase
    {
        #region 属性

        /// <summary>
        /// 应用类型
        /// </summary>
        public override ApplicationType ApplicationType { get { return ApplicationType.WebApplication; } }

        /// <summary>
        /// DotNetCore主机信息
        /// </summary>
        public IHost Host { get; private set; }

        /// <summary>
        /// DotNetCore主机构建器
        /// </summary>
        public IHostBuilder HostBuilder { get; private set; }

        /// <summary>
        /// DotNetCore应用生成器
        /// </summary>
        public IApplicationBuilder ApplicationBuilder { get; private set; }

        /// <summary>
        /// DotNetCoreWeb主机生成器
        /// </summary>
        public IWebHostBuilder WebHostBuilder { get; private set; }

        /// <summary>
        /// DotNetCoreWeb主机环境
        /// </summary>
        public IWebHostEnvironment WebHostEnvironment { get; private set; }

        /// <summary>
        /// 应用配置
        /// </summary>
        public IConfiguration Configuration { get; private set; }

        /// <summary>
        /// 服务集合（用于依赖注入）
        /// </summary>
        public IServiceCollection Services { get; private set; }

        /// <summary>
        /// 系统名称
        /// </summary>
        public string SysTitle { get; private set; }

        /// <summary>
        /// 系统代号
        /// </summary>
        public string SysCode { get; private set; }

        /// <summary>
        /// 错误信息列表
        /// </summary>
        public string[] Errors { get { return this._errorList.ToArray(); } }

        /// <summary>
        /// 启动时间戳
        /// </summary>
        public long StartTime { get; private set; }

        /// <summary>
        /// 结束启动时间戳
        /// </summary>
        public long EndTime { get; private set; }

        /// <summary>
        /// 应用状态
        /// </summary>
        public WebApplicationStatus Status { get; private set; }

        /// <summary>
        /// 是否就绪
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// 是否正忙
        /// </summary>
        public bool IsBusying { get; private set; }

        /// <summary>
        /// 正忙信息
        /// </summary>
        public string BusyingMsg { get; private set; }

        /// <summary>
        /// 插件集合
        /// </summary>
        public ApiMetaPlugin[] Plugins { get { return this._plugins.ToArray(); } }

        /// <summary>
        /// 登录地址
        /// </summary>
        public string LoginUrl { get; set; } = "http://www.portal.example";

        /// <summary>
        /// 错误信息列表
        /// </summary>
        private List<string> _errorList = new List<string>();

        /// <summary>
        /// 插件集合
        /// </summary>
        private List<ApiMetaPlugin> _plugins = new List<ApiMetaPlugin>();

        /// <summary>
        /// 插件集合映射
        /// </summary>
        private Dictionary<string, ApiMetaPlugin> _pluginsMap = new Dictionary<string, ApiMetaPlugin>();

        /// <summary>
        /// 当前应用内部缓存通道名称
        /// </summary>
        public string ApplicationInnerCacheChannelName { get; private set; } = "FOR_SYSTEM";

        /// <summary>
        /// 跨应用共享缓存通道名称
        /// </summary>
        public string CrossApplicationCacheChannelName { get; private set; } = "FOR_CROSS_APP";

        /// <summary>
        /// API请求缓存通道名称
        /// </summary>
        public string ApiRequestCacheChannelName { get; private set; } = "FOR_API_REQ";

        /// <summary>
        /// API描述缓存通道名称
        /// </summary>
        public string ApiDescriptionCacheChannelName { get; private set; } = "FOR_API_DES";

        /// <summary>
        /// Session缓存通道名称
        /// </summary>
        public string SessionCacheChannelName { get; private set; } = "FOR_SESSION";

        /// <summary>
        /// MyType缓存通道名称
        /// </summary>
        public string MyTypeCacheChannelName { get; private set; } = "FOR_MYTYPE";

        /// <summary>
        /// 模型架构缓存通道名称
        /// </summary>
        public string ModelSchemaCacheChannelName { get; private set; } = "FOR_SCHEMA";

        /// <summary>
        /// 对象数据缓存通道名称
        /// </summary>
        public string ObjectCacheChannelName { get; private set; } = "FOR_OBJECT";

        /// <summary>
        /// 后台服务类型列表
        /// </summary>
        private List<Type> _hostedService_list = new List<Type>();

        /// <summary>
        /// 暂存的开始配置方法
        /// </summary>
        private System.Action<WebApplication> _startAction;

        #endregion

        #region 构造函数
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="option">Web应用构建配置项</param>
        private WebApplication(WebApplicationOption option) : base(option)
        {
            // Runs once per process, because Create builds an instance only while _instance is
            // null; the base constructor has already received the same option object before this
            // line.
            this.SysTitle = option.Title;
            // SysCode falls back to the trimmed title when Code is null or empty, e.g. Code "" and
            // Title " Demo " give "Demo"; with an empty Code a null Title throws here.
            this.SysCode = string.IsNullOrEmpty(option.Code) ? option.Title.Trim() : option.Code;
            this.LoginUrl = option.LoginUrl;
            // A new application starts in Running status and not busy; the static
            // SetApplicationStatus, SetApplicationBusying and EndApplicationBusying helpers change
            // these later.
            this.Status = WebApplicationStatus.Running;
            this.IsBusying = false;
            this.BusyingMsg = "";

            //为核心缓存赋值
            this.ApplicationInnerCacheChannelName = option.ApplicationInnerCacheChannelName;
            // The option values replace the property initialisers' defaults, so the channel names
            // used below by the hub and the cache services come only from the option.
            this.CrossApplicationCacheChannelName = option.CrossApplicationCacheChannelName;
            this.SessionCacheChannelName = option.SessionCacheChannelName;
            this.ApiDescriptionCacheChannelName = option.ApiDescriptionCacheChannelName;
            this.ApiRequestCacheChannelName = option.ApiRequestCacheChannelName;
            this.MyTypeCacheChannelName = option.MyTypeCacheChannelName;
            this.ModelSchemaCacheChannelName = option.ModelSchemaCacheChannelName;
            this.ObjectCacheChannelName = option.ObjectCacheChannelName;

            //WebApi异常处理
            ServicesContainer.AddServices(new ExceptionService(new Exception.WebExceptionObjectContainerService(), new Exception.WebExceptionHandlerService(false), new LogExceptionHandlerService()));

            //WebApi初始化依赖的服务
            ServicesContainer.AddServices(new ModelAopFactoryService(), new ApiActionAopFactoryService(), new Action.ApiLogConsoleService());


            //缓存频道中心
            this._cacheChannelHubService = ServicesContainer.GetService<ICacheChannelHubService>(null);

            //系统应用缓存
            this.AddCacheChannel(this.ApplicationInnerCacheChannelName, new MemoryCacheProvider<CacheObject>(ExtendAbility.None), "当前应用内部缓存通道");

            //系统应用跨域缓存
            this.AddCacheChannel(this.CrossApplicationCacheChannelName, new MemoryCacheProvider<CacheObject>(ExtendAbility.None), "跨应用共享缓存通道");

            //会话缓存
            this.AddCacheChannel(this.SessionCacheChannelName, Cache.SessionCacheService.DefaultProvider as ICacheProvider<ICacheObject>, "Session缓存通道");

            //请求缓存
            this.AddCacheChannel(this.ApiRequestCacheChannelName, Cache.ApiRequestCacheService.DefaultProvider, "API请求缓存通道");

            //MyType缓存
            this.AddCacheChannel(this.MyTypeCacheChannelName, MyTypeCacheService.DefaultProvider, "MyType缓存通道");

            //对象模型缓存
            this.AddCacheChannel(this.ModelSchemaCacheChannelName, Cache.ModelSchemaCacheService.DefaultProvider, "对象模型缓存通道");

            //对象缓存
            this.AddCacheChannel(this.ObjectCacheChannelName, ObjectCacheService.DefaultProvider, "对象缓存通道");

            // The cache services are built after their channels were added to the hub above, and
            // each receives the channel name it is bound to; ObjectCacheService is the one built
            // without a name.
            ServicesContainer.AddServices(new Cache.SessionCacheService(this.SessionCacheChannelName), new Cache.ApiRequestCacheService(this.ApiRequestCacheChannelName), new MyTypeCacheService(this.MyTypeCacheChannelName), new Cache.ModelSchemaCacheService(this.ModelSchemaCacheChannelName), new ObjectCacheService()
                , new Template.TextTemplateEngineService(),
                 new Obroren.NoCodeTemplatePageBuildService()
                );
        }

        #endregion

        #region 缓存通道相关
        /// <summary>
        /// 批量添加缓存通道
        /// </summary>
        /// <param name="cacheChannels">缓存通道集合</param>
        public void AddCacheChannels(params ICacheChannelService[] cacheChannels)
        {
            // Delegates to the hub fetched in the constructor; channels added here become
            // reachable by name through GetCacheChannel and every static cache helper below.
            this._cacheChannelHubService.AddCacheChannels(cacheChannels);
        }

        /// <summary>
        /// 添加缓存通道
        /// </summary>
        /// <param name="channelName">通道名称</param>
        /// <param name="cacheProvider">缓存通道提供者</param>
        /// <param name="description">备注</param>
        public void AddCacheChannel(string channelName,ICacheProvider<ICacheObject> cacheProvider,string description)
        {
            // The constructor calls this for the built-in channels, so _cacheChannelHubService
            // must be assigned before the first call.
            this._cacheChannelHubService.AddCacheChannel(channelName, cacheProvider, description);
        }

        /// <summary>
        /// 获取缓存通道
        /// </summary>
        /// <param name="channelName">通道名称</param>
        /// <returns>缓存通道实例</returns>
        public ICacheChannelService GetCacheChannel(string channelName)
        {
            // The static cache helpers treat a null result as a missing channel and throw.
            return this._cacheChannelHubService.GetCacheChannel(channelName);
        }

        /// <summary>
        /// 缓存通道初始化
        /// </summary>
        /// <param name="channelName">缓存通道名称</param>
        /// <param name="operationType">初始化类型</param>
        public async void InitialDBCacheChannelAsync(string channelName, DBServices.TableExistOperationType operationType = DBServices.TableExistOperationType.Return)
        {
            var cacheChannel = this._cacheChannelHubService.GetCacheChannel(channelName);

            // Only a channel whose provider implements IDBMemoryCacheProvider gets its tables and
            // views set up; a missing channel or any other provider makes this a no-op.
            if (cacheChannel != null && cacheChannel.CacheProvider is IDBMemoryCacheProvider)
            {
                // The channel's own name and operationType, which defaults to Return, are handed
                // to the provider; being async void, the method gives the caller no task to wait
                // on.
                await (cacheChannel.CacheProvider as IDBMemoryCacheProvider).InitialTableAndViewAsync(cacheChannel.ChannelName, operationType);
            }
        }

        //缓存通道中心
        private ICacheChannelHubService _cacheChannelHubService;

        #endregion

        #region 启动及基础服务

        /// <summary>
        /// 构建
        /// </summary>
        /// <param name="configure">Web应用实例构建之后修改配置的方法</param>
        public WebApplication Build(System.Action<WebApplication> configure)
        {
            // The web host delegate runs during this call and sets WebHostBuilder, but the
            // ConfigureServices delegate registered inside it runs later, when Run builds the
            // host.
            this.HostBuilder.ConfigureWebHostDefaults(webHostBuilder =>
            {
                // Kept so Run can call UseStartup on it; Run therefore depends on Build having
                // been called first.
                this.WebHostBuilder = webHostBuilder;

                // Everything in this delegate executes while HostBuilder.Build() in Run constructs
                // the host, which is after Run has stored _startAction.
                this.WebHostBuilder.ConfigureServices((webHostBuilderContext, services) =>
                {
                    // From here on IsDevelopment reflects the real hosting environment; before
                    // this point it returns false.
                    this.WebHostEnvironment = webHostBuilderContext.HostingEnvironment;
                    this.Configuration = webHostBuilderContext.Configuration;

                    // Exposed so the configure delegate and the start action, which run below, can
                    // add their own registrations to the same collection.
                    this.Services = services;

                    //完成环境变量配置
                    if (this.WebHostEnvironment.IsProduction()) this.SystemEnvironment = SystemEnvironment.Production;
                    // The three checks are independent: "Staging" maps to Test, and an environment
                    // name matching none of them, such as a custom one, leaves SystemEnvironment
                    // as it was.
                    if (this.WebHostEnvironment.IsDevelopment()) this.SystemEnvironment = SystemEnvironment.Development;
                    if (this.WebHostEnvironment.IsStaging()) this.SystemEnvironment = SystemEnvironment.Test;

                    //过渡方法
                    configure?.Invoke(this);

                    //加载核心服务
                    foreach (DataRow dr in ServicesContainer.GetMonitorInfo().Rows)
                    {
                        // Each monitor row names a registered service; the name is resolved both
                        // to its registration type and to the live instance held by
                        // ServicesContainer.
                        var type = ServicesContainer.FindTypeInGlobal(dr["name"].ToString());
                        var service = ServicesContainer.GetService(dr["name"].ToString());

                        // All three factory lambdas return the captured instance, so Scoped and
                        // Transient registrations still hand out this one object; a service whose
                        // LifeScope matches none of the three is not registered.
                        if (service.LifeScope == ServiceLifeScope.Singleton)
                        {
                            services.AddSingleton(type, provider => service);
                        }
                        if (service.LifeScope == ServiceLifeScope.Scoped)
                        {
                            services.AddScoped(type, provider => service);
                        }
                        if (service.LifeScope == ServiceLifeScope.Transient)
                        {
                            services.AddTransient(type, provider => service);
                        }
                    }

                    // Added only if nothing registered IHttpContextAccessor earlier, for example
                    // the configure delegate above.
                    services.TryAddSingleton<Microsoft.AspNetCore.Http.IHttpContextAccessor, Microsoft.AspNetCore.Http.HttpContextAccessor>();

                    //开始Action方法
                    if (this._startAction != null)
                    {
                        // The start action passed to Run executes after the core services are
                        // registered and before the hosted services are added.
                        this._startAction(this);
                    }

                    //依赖注入单例服务
                    var method = typeof(ServiceCollectionHostedServiceExtensions).GetMethod(nameof(ServiceCollectionHostedServiceExtensions.AddHostedService), new Type[] { typeof(IServiceCollection) });

                    // ProjectLogService is appended after any types added through
                    // AddHostedService<T>, so it is registered last.
                    this._hostedService_list.Add(typeof(ProjectLogService));

                    foreach (var sType in this._hostedService_list)
                    {
                        // The reflected method is the generic
                        // AddHostedService<T>(IServiceCollection) extension, picked by its single
                        // parameter type; closing it over each stored Type lets types kept as
                        // values be registered, and the target is null because the method is
                        // static.
                        method.MakeGenericMethod(sType).Invoke(null, new object[] { this.Services });
                    }
                });
            });

            // Returns the same instance so Run<TStartup> can follow in one expression.
            return this;
        }

        /// <summary>
        /// 依赖于泛型的方法无法树形调用
        /// </summary>
        /// <typeparam name="TStartup"></typeparam>
        /// <param name="startAction"></param>
        public void Run<TStartup>(System.Action<WebApplication> startAction = null) where TStartup : class
        {
            // WebHostBuilder is assigned only inside Build's callback, so calling Run without
            // Build throws here.
            this.WebHostBuilder.UseStartup<TStartup>();//注入Startup

            // Must be stored before the host is built, because the ConfigureServices callback from
            // Build reads _startAction while HostBuilder.Build() runs.
            this._startAction = startAction;//暂存开始的配置方法         

            // Building executes the Build callbacks, so environment, configuration and service
            // registration all happen inside this call.
            var host = this.HostBuilder.Build();

            // GetAllHostedServices reads the built host's services through this property.
            this.Host = host; //暂存主机信息            

            // Instance is this same object when it was made by Create; InitialConfig returns a
            // task that is already started.
            var initialTask = WebApplication.Instance.InitialConfig();

            // Blocks until the outer setup task ends; that task only starts the plugin and caching
            // tasks, so they may still be running when host.Run begins.
            initialTask.Wait();

            try
            {
                // Blocks until the host shuts down; an exception is written to the console and Run
                // then returns normally instead of rethrowing.
                host.Run();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("运行发生异常：" + ex.ToString());
            }
         
        }

        #region hostedServices
       
        /// <summary>
        /// 添加就绪后台服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public WebApplication AddHostedService<T>() where T : BackgroundService
        {
            // Only takes effect if called before Run builds the host, since the list is read
            // inside the ConfigureServices callback set up by Build.
            this._hostedService_list.Add(typeof(T));

            // Returns this so several hosted services can be added in a chain.
            return this;
        }

        /// <summary>
        /// 获取特定的HostedService服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetHostedService<T>() where T : BackgroundService
        {
            // Resolves from ApplicationBuilder's provider, which is set only through
            // SetApplicationBuilder; before that call ApplicationBuilder is null and this throws.
            return WebApplication.Instance.ApplicationBuilder.ApplicationServices.GetService<T>();
        }

        /// <summary>
        /// 获取所有的HostedService服务类型
        /// </summary>
        /// <returns></returns>
        public Type[] GetAllHostedServices()
        {
            // Returns the runtime types of the registered IHostedService instances that derive
            // from BackgroundService; Host is null until Run builds it, so an earlier call throws.
            return Instance.Host.Services.GetServices<IHostedService>().Where(s => s is BackgroundService).ToList().Select(p => p.GetType()).ToArray();
        }
        #endregion

        /// <summary>
        /// 是否运行在开发环境(开发环境提供向外日志服务支持)
        /// </summary>
        /// <returns></returns>
        public bool IsDevelopment()
        {
            // False until the ConfigureServices callback has set WebHostEnvironment, which happens
            // only when the host is built.
            return WebHostEnvironment != null && WebHostEnvironment.IsDevelopment();
        }

        #endregion)

        #region 初始化配置

        /// <summary>
        /// 初始化配置
        /// </summary>
        /// <returns></returns>
        private Task InitialConfig()
        {
            // IsReady stays false while setup starts; LoadPlugins checks it to decide whether it
            // must initialise newly loaded plugins itself.
            this.IsReady = false;
            // StartTime and EndTime go through the same ToLongTimeStamp conversion, so their
            // difference is the duration logged at the end.
            this.StartTime = DateTime.Now.ToLongTimeStamp();

            // The outer task starts two inner tasks without waiting on them: one initialises
            // plugins, the other caches MyType data as each plugin reports ready.
            var mergeT = new Task(() =>
            {
                var configLogger = ServicesContainer.GetService<ILogService>(LogService.Default);

                // Each task brackets its logging with its own BeginCapture and CommitCapture pair,
                // so entries from the three tasks are committed separately.
                configLogger.BeginCapture("");

                // With no plugins loaded, both inner tasks are skipped and setup goes straight to
                // ready.
                if (this.Plugins != null && this.Plugins.Length > 0)
                {
                    var t = new Task(async () =>
                    {
                        var logger = ServicesContainer.GetService<ILogService>(LogService.Default);

                        logger.BeginCapture("");

                        foreach (var p in this.Plugins)
                        {
                            // Plugins are initialised one after another in list order; a null
                            // entry is logged as W9007 and skipped.
                            if (p != null)
                            {
                                // A plugin already marked ready is not initialised again.
                                if (!p.IsReady)
                                {
                                    // The type callback registers API action AOP services, and the
                                    // error callback appends each message to the list behind
                                    // Errors.
                                    await p.InitialAsync(new System.Action<Type>((type) => {
                                        // Only classes implementing IApiController, matched by the
                                        // interface's full name, are considered; one carrying
                                        // UsingApiActionAopAttribute has its AOP service created
                                        // through a parameterless constructor and added to the AOP
                                        // factory.
                                        if (type.IsClass && type.GetInterface(typeof(IApiController).FullName) != null)
                                        {
                                            var aop = type.GetCustomAttribute<UsingApiActionAopAttribute>();

                                            if (aop != null)
                                            {
                                                WebApplication.AddApiAopServices(Activator.CreateInstance(aop.AopServiceType) as IApiActionAopService);
                                            }
                                        }
                                    }), new MetaPluginInitialErrorHander((msg) =>
                                    {
                                        WebApplication.Instance.AddError(msg);
                                    }));
                                }
                            }
                            else
                            {
                                logger.Error(MetaCodes.W9007, "组件列表存在空对象");
                            }                           
                        }

                        // Commits the log entries captured while walking the plugins.
                        logger.CommitCapture();
                    });

                    t.Start();

                    // Polls the plugins round-robin and caches each plugin's MyType data once it
                    // reports ready; it runs alongside the initialisation task rather than after
                    // it.
                    var tCache = new Task(() =>
                    {
                        // pos is the slot being checked; ht records the slots already handled,
                        // keyed by index, and the loop ends once every slot is recorded.
                        var pos = 0;
                        var ht = new Hashtable();
                        var cacheLogger = ServicesContainer.GetService<ILogService>(LogService.Default);

                        cacheLogger.BeginCapture("");

                        // Example with three plugins where only the second is ready: the first
                        // pass records slot 1, pos wraps from 3 back to 0, and slots 0 and 2 are
                        // checked again on each later pass until they report ready.
                        while (ht.Count < Plugins.Length)
                        {
                            // The modulo brings pos back in range after the increment past the
                            // last slot, e.g. pos 3 with three plugins becomes 0.
                            pos = pos % Plugins.Length;

                            var plugin = Plugins[pos];

                            // A recorded slot is passed over, so this task caches each plugin's
                            // types at most once.
                            if (ht.ContainsKey(pos))
                            {
                                pos = pos + 1;
                                continue;
                            }

                            // A null entry counts as handled so it does not keep the loop going.
                            if (plugin == null)
                            {
                                ht.Add(pos, plugin);
                                pos = pos + 1;
                                continue;
                            }

                            // A plugin not yet ready is left unrecorded and revisited on a later
                            // pass.
                            if (plugin.IsReady)//代表某组件预缓存已完成
                            {
                                //预缓存MyType
                                try
                                {
                                    // A failure is added to the error list and logged as W9008,
                                    // and the slot is still recorded below, so that plugin is not
                                    // retried.
                                    plugin.CacheModelTypes();
                                }
                                catch (System.Exception ex)
                                {
                                    this._errorList.Add("组件缓存MyType异常:" + ex.ToString());
                                    cacheLogger.Error(MetaCodes.W9008, ex.ToString());
                                }

                                ht.Add(pos, plugin);
                            }

                            pos = pos + 1;
                        }                       

                        cacheLogger.CommitCapture();
                    });

                    // tCache is started but not awaited; setup below continues at once.
                    tCache.Start();
                }

                // Set as soon as both inner tasks are started, so IsReady and InstanceIsReady can
                // be true while plugins are still being initialised and cached.
                this.IsReady = true;

                this.EndTime = DateTime.Now.ToLongTimeStamp();

                // Logs the difference of the two timestamps as the setup duration.
                configLogger.Info(MetaCodes.Info_InitialApp, "耗时(毫秒):" + (this.EndTime - this.StartTime).ToString());

                configLogger.CommitCapture();
            });

            // Started here and returned so Run can wait on it.
            mergeT.Start();

            return mergeT;
        }
        #endregion

        #region 组件相关

        /// <summary>
        /// 加载组件
        /// </summary>
        /// <param name="plugins">组件列表</param>
        public void LoadPlugins(params ApiMetaPlugin[] plugins)
        {
            // Registers plugins by lower-cased assembly name; once the application is ready it
            // also initialises and caches the given plugins itself, since InitialConfig has
            // already run.
            var logger = ServicesContainer.GetService<ILogService>(LogService.Default);

            logger.BeginCapture("");

            foreach (var p in plugins)
            {
                // Null entries are ignored during registration.
                if (p != null)
                {
                    // The key ignores case through ToLower, e.g. "Shop.Api" and "shop.api"
                    // collide, and the second is logged as W8001 and not added; the map and the
                    // list are updated together.
                    if (!this._pluginsMap.ContainsKey(p.AssemblyName.ToLower()))
                    {
                        this._pluginsMap.Add(p.AssemblyName.ToLower(), p);
                        this._plugins.Add(p);
                    }
                    else
                    {
                        logger.Error(MetaCodes.W8001, p.AssemblyName);
                    }
                }
            }

            // Before the application is ready, InitialConfig handles the plugins in the list, so
            // nothing more is done here.
            if (this.IsReady == true)
            {
                //动态加载时预缓存MyType
                foreach (var p in plugins)
                {
                    // Here initialisation is synchronous through Initial and MyType data is cached
                    // right after it, unlike the background tasks used at startup.
                    if (!p.IsReady)
                    {
                        // Same type and error callbacks as the startup path in InitialConfig.
                        p.Initial(new System.Action<Type>((type) => {
                            if (type.IsClass && type.GetInterface(typeof(IApiController).FullName) != null)
                            {
                                var aop = type.GetCustomAttribute<UsingApiActionAopAttribute>();

                                if (aop != null)
                                {
                                    WebApplication.AddApiAopServices(Activator.CreateInstance(aop.AopServiceType) as IApiActionAopService);
                                }
                            }
                        }), new MetaPluginInitialErrorHander((msg) =>
                        {
                            WebApplication.Instance.AddError(msg);
                        }));

                        p.CacheModelTypes();                        
                    }
                }
            }

            // Commits the duplicate-name errors captured during registration.
            logger.CommitCapture();
        }
        #endregion

        #region 忙碌相关

        /// <summary>
        /// 设置是否正忙
        /// </summary>
        /// <param name="busying"></param>
        internal void SetBusying(bool busying, string msg)
        {
            // SetApplicationBusying and EndApplicationBusying both come through here; ending also
            // replaces BusyingMsg with the message given.
            this.IsBusying = busying;
            this.BusyingMsg = msg;
        }
        #endregion

        #region 状态相关

        /// <summary>
        /// 设置应用状态
        /// </summary>
        /// <param name="status"></param>
        internal void SetStatus(WebApplicationStatus status)
        {
            // Reached through SetApplicationStatus; any status value is accepted as given.
            this.Status = status;
        }
        #endregion

        #region 错误列表
        /// <summary>
        /// 追加错误信息
        /// </summary>
        /// <param name="msg">信息</param>
        public void AddError(string msg)
        {
            // Appends to the list that Errors copies; plugin error callbacks call this during
            // initialisation.
            this._errorList.Add(msg);
        }
        #endregion
                
        #region 全局静态

        /// <summary>
        /// 隔离api文档使用的应用实例
        /// </summary>
        private static WebApplication _instance;

        /// <summary>
        /// 当前Web应用实例(依赖注入前将无法获取)
        /// </summary>
        public static WebApplication Instance
        {
            // Null until Create has run.
            get { return _instance; }
        }

        /// <summary>
        /// Web应用实例是否已经就绪
        /// </summary>
        public static bool InstanceIsReady
        {
            // False both before Create and before InitialConfig has set IsReady.
            get { return WebApplication.Instance != null && WebApplication.Instance.IsReady; }
        }
        /// <summary>
        /// 创建Web应用实例
        /// </summary>
        /// <param name="option"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static WebApplication Create(WebApplicationOption option, params string[] args)
        {
            // Only the first call builds the application; later calls return it unchanged and
            // ignore option and args.
            if (_instance != null) return _instance;

            // The constructor registers services and cache channels before HostBuilder exists;
            // HostBuilder is set right after, ready for Build.
            _instance = new WebApplication(option);

            // CreateDefaultBuilder receives the command line arguments, so they become part of the
            // host's configuration.
            _instance.HostBuilder = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(args);

            return _instance;
        }

        /// <summary>
        /// 获取App配置
        /// </summary>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public static IConfigurationRoot GetAppSettings(string configFile = "appsettings.json")
        {
            // Resolves the file against the current working directory; optional true means a
            // missing file yields an empty configuration, and reloadOnChange true tracks later
            // edits.
            IConfigurationBuilder builder = new ConfigurationBuilder()

                  .SetBasePath(Directory.GetCurrentDirectory())

                  .AddJsonFile(configFile, true, true);

            return builder.Build();
        }

        /// <summary>
        /// 更新App配置
        /// </summary>
        /// <param name="setting"></param>
        public static void UpdateAppSetting(JsonObject setting)
        {
            IConfigurationBuilder builder = new ConfigurationBuilder()

                  .SetBasePath(Directory.GetCurrentDirectory())

                  .AddJsonFile("appsettings.json", true, true);

            builder.Build();

            // Reads appsettings.json relative to the current working directory; a missing file
            // throws here.
            var configs = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText("appsettings.json"));

            foreach (var key in setting.Keys)
            {

                // Top-level keys replace whole entries, e.g. a "Logging" key overwrites the entire
                // Logging section rather than merging into it; keys not yet present are added.
                configs[key] = setting[key];
            }


            // The file is rewritten with the serializer's default options, so the original
            // indentation is not kept.
            File.WriteAllText("appsettings.json", System.Text.Json.JsonSerializer.Serialize(configs));

            builder.Build();
        }

        /// <summary>
        /// 设置应用状态
        /// </summary>
        /// <param name="status"></param>
        public static void SetApplicationStatus(WebApplicationStatus status)
        {
            // Throws when Create has not been called, since Instance is then null; the same holds
            // for the busy helpers below.
            WebApplication.Instance.SetStatus(status);
        }

        /// <summary>
        /// 设置应用正忙
        /// </summary>
        /// <param name="msg"></param>
        public static void SetApplicationBusying(string msg)
        {
            // Sets the busy flag with a message; EndApplicationBusying clears the flag.
            WebApplication.Instance.SetBusying(true, msg);
        }

        /// <summary>
        /// 结束应用正忙
        /// </summary>
        /// <param name="msg"></param>
        public static void EndApplicationBusying(string msg)
        {
            WebApplication.Instance.SetBusying(false, msg);
        }

        /// <summary>
        /// 设置应用生成器
        /// </summary>
        /// <param name="applicationBuilder"></param>
        public static void SetApplicationBuilder(IApplicationBuilder applicationBuilder)
        {
            // Ignored before Create; otherwise this builder becomes the source GetHostedService
            // resolves from.
            if(WebApplication.Instance!=null)
            {
                WebApplication.Instance.ApplicationBuilder = applicationBuilder;
            }          
        }






        #region 插件相关(插件的注册和删除会影响到MyTypeCache)
        /// <summary>
        /// 获取全部插件
        /// </summary>
        /// <returns></returns>
        public static OrmMetaPlugin[] GetAllPlugins()
        {
            // Reads the name map, so only plugins accepted by LoadPlugins appear; the
            // ApiMetaPlugin array is returned as OrmMetaPlugin[] through array covariance.
            var plugins = WebApplication.Instance._pluginsMap.Values.ToArray<ApiMetaPlugin>();

            return plugins;
        }

        /// <summary>
        /// 获取特定插件
        /// </summary>
        /// <param name="key">插件key</param>
        /// <returns></returns>
        public static OrmMetaPlugin GetPlugin(string key)
        {
            // The key is lower-cased as in LoadPlugins, so lookup ignores case; an unknown key
            // gives null and a null key throws.
            if (WebApplication.Instance._pluginsMap.ContainsKey(key.ToLower()))
            {
                return WebApplication.Instance._pluginsMap[key.ToLower()];
            }

            return null;
        }

        /// <summary>
        /// 清除所有插件
        /// </summary>
        public static void ClearPlugins()
        {
            // Empties the list that Plugins and InitialConfig read.
            WebApplication.Instance._plugins.Clear();
        }

        #endregion

        #region 统一缓存代理(401/301)，这并不会影响到系统缓存

        /// <summary>
        /// 将数据以关键字为Key放入缓存(会覆盖覆盖关联的Provider,并忽略元数据策略的限制)
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="expireAt">绝对过期时间</param>
        /// <param name="description">备注</param>
        public static void PutDataToCache(string channelName, string key, object value, DateTime expireAt, string description = "")
        {
            // Every cache helper uses _instance directly, so Create must have run; an unknown
            // channel name raises a plain System.Exception.
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // The absolute expiry time is passed through unchanged.
            cacheChannel.PutData<object>(key, value, expireAt, description);
        }

        /// <summary>
        /// 将数据以关键字为Key放入缓存(超时使用缓存通道的默认时长)
        /// </summary>
        /// <param name="channelName">频道名称</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="description">备注</param>
        public static void PutDataToCache(string channelName, string key, object value, string description = "")
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // Expiry comes from the channel provider's MaxExpireAt.
            cacheChannel.PutData<object>(key, value, cacheChannel.CacheProvider.MaxExpireAt, description);
        }

        /// <summary>
        /// 将数据放入缓存
        /// </summary>
        /// <param name="channelName">频道名称</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="timespan">时间戳(毫秒)</param>
        /// <param name="description">备注</param>
        public static void PutDataToCache(string channelName, string key, object value, long timespan, string description = "")
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // timespan counts milliseconds from now in local time, e.g. 30000 expires about 30
            // seconds after the call; a negative value gives a time already past.
            cacheChannel.PutData<object>(key, value, DateTime.Now.AddMilliseconds(timespan), description);
        }

        /// <summary>
        /// 是否在缓存中包含指定Key的数据
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <param name="key">键</param>
        /// <returns></returns>
        public static bool ContainsDataInCache(string channelName, string key)
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            return cacheChannel.Contains(key);
        }


        /// <summary>
        /// 从特定应用实例缓存中移除数据
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <param name="key">键</param>
        public static void RemoveDataFromCache(string channelName, string key)
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            cacheChannel.Remove(key);
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        /// <param name="channelName"></param>
        public static void ClearCache(string channelName)
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // Only clearing is guarded: an exception from the channel is written to the console
            // with a timestamp and swallowed, while a missing channel still throws above.
            try
            {
                cacheChannel.Clear();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}-清空缓存（{channelName}）发生异常：{ex.ToString()}");
            }
        }

        /// <summary>
        /// 按先进先出获取InnerCache中的对象(不移除)
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <returns></returns>
        public static ICacheObject GetCacheObjectByFIFO(string channelName)
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // The channel itself is cast to IExtendAbility, so a channel type that does not
            // implement it throws InvalidCastException.
            return ((IExtendAbility)cacheChannel).GetByFIFO();
        }

        /// <summary>
        /// 按先进后出获取InnerCache中的对象(不移除)
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <returns></returns>
        public static ICacheObject GetCacheObjectByLIFO(string channelName)
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // Same cast as GetCacheObjectByFIFO, reading from the other end of the order.
            return ((IExtendAbility)cacheChannel).GetByLIFO();
        }


        /// <summary>
        /// 获取和关键字对应的数据
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <param name="key">键</param>
        /// <param name="remove">是否移除</param>
        /// <returns></returns>
        public static ICacheObject GetCacheObject(string channelName, string key, bool remove = false)
        {
            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // The object is read before any removal, so with remove true the caller still gets
            // what was stored.
            var ico = cacheChannel.Get(key);

            if (remove)
            {
                cacheChannel.Remove(key);
            }

            return ico;
        }

        /// <summary>
        /// 按照特定的Key获取缓存中的数据
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <param name="key">键</param>
        /// <param name="remove">是否移除</param>
        /// <returns></returns>
        public static T GetDataFromCache<T>(string channelName, string key, bool remove = false)
        {
            //判断InnerCache是否包含指定主键的数据，如果包含，说明缓存中的数据没有过期直接使用，否则从数据源中重新获取
            //参数说明：key 指定键 remove 是否移除(如果超出时间限制，数据会被动态移除)

            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // With remove true the entry is read and then deleted, making this a read-once access.
            var data = cacheChannel.GetData<T>(key);

            if (remove)
            {
                cacheChannel.Remove(key);
            }
            return data;
        }

        /// <summary>
        /// 获取InnerCache中的对象列表(不移除)
        /// </summary>
        /// <param name="channelName">缓存频道名称</param>
        /// <returns></returns>
        public static ICacheObject[] GetCacheObjects(string channelName)
        {
            _ = new ICacheObject[0];

            var cacheChannel = _instance.GetCacheChannel(channelName);

            if (cacheChannel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }

            // Returns the channel's list without removing entries.
            return cacheChannel.GetList();
        }



        #endregion

        #region AOP方法会预缓存
        /// <summary>
        /// 添加API ACTION 切面服务
        /// </summary>
        /// <returns></returns>
        public static void AddApiAopService<T>() where T : class, IApiActionAopService, new()
        {
            // Resolves the AOP factory registered in the constructor, looked up with no name, and
            // adds T to it.
            ServicesContainer.GetService<IApiActionAopFactoryService>(null).AddApiActionAopService<T>();
        }
        /// <summary>
        /// 添加API ACTION 切面服务集合
        /// </summary>
        /// <returns></returns>
        public static void AddApiAopServices(params IApiActionAopService[] services)
        {
            // Plugin initialisation calls this with one AOP service at a time for each marked
            // controller.
            ServicesContainer.GetService<IApiActionAopFactoryService>(null).AddApiActionAopServices(services);
        }
        #endregion

        #endregion
    }
}
