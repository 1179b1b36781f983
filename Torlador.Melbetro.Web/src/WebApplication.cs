/*
 * Holds the single application object for an ASP.NET site: a static Initial call builds it around
 * the HttpApplication, hooks request-end and error events, and starts a background task that runs
 * the caller's setup callback and then sets up each registered plugin. Plugins are initialised,
 * have their model types cached and have their controllers turned into routes in the shared
 * RouteTable. Failures during startup or route registration are gathered into a numbered error
 * list that is logged when the task ends. Static helpers forward to the instance for a swappable
 * global cache and for a busy flag tied to the calling thread, so Initial must run before any of
 * them.
 */
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Core;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;
using ExtendMethods = Torlador.Melbetro.Web.ExtendMethods;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// Reached through the static Instance property; the constructor is private, so Initial is how
    /// an instance comes to exist, and each call to Initial replaces the previous one.
    /// </summary>
    public class WebApplication
    {
        #region 单例对象
        /// <summary>
        /// 对象实例全局唯一
        /// </summary>
        private static WebApplication _instance;

        /// <summary>
        /// 获取全局唯一的应用实例
        /// </summary>
        public static WebApplication Instance
        {
            // Null until Initial has run; the static helpers below dereference it without a check
            // and so throw NullReferenceException before then.
            get { return WebApplication._instance; }
        }
        #endregion

        #region 缓存服务提供程序
        /// <summary>
        /// 会话服务提供程序名称
        /// </summary>
        public string SessionCacheProvider
        {
            get
            {
                // Reads the provider type from SessionContainer rather than from this object's
                // CacheService.
                return SessionContainer.CacheProvider.FullName;
            }
        }

        /// <summary>
        /// 模型型缓存服务提供程序名称
        /// </summary>
        public string SchemaCacheProvider
        {
            get
            {
                return SchemasContainer.CacheProvider.FullName;
            }
        }

        /// <summary>
        /// 全局缓存服务提供程序名称
        /// </summary>
        public string CacheProvider
        {
            get
            {
                // Reports the runtime type of whatever provider SetCacheService last installed, or
                // of the in-memory provider created with the field.
                return CacheService.GetType().FullName;
            }
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// 系统标题
        /// </summary>
        public string SysTitle
        {
            get;
            private set;
        }

        /// <summary>
        /// 登录链接
        /// </summary>
        public string LoginUrl
        {
            get;
            private set;
        }
        #endregion

        #region 错误列表
        /// <summary>
        /// 错误列表
        /// </summary>
        private List<string> _error_list = new List<string>();
        /// <summary>
        /// 错误数组
        /// </summary>
        public string[] Errors
        {
            get
            {
                // Returns a copy, so callers can't change the list; entries come from the startup
                // task and from route registration, each prefixed with its 1-based position.
                return _error_list.ToArray();
            }
        }
        #endregion

        #region 启动与停止时间戳
        /// <summary>
        /// 启动时间戳
        /// </summary>
        public long StartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 结束时间戳
        /// </summary>
        public long EndTime
        {
            get;
            private set;
        }
        #endregion

        #region 系统状态
        /// <summary>
        /// 启动配置是否完成
        /// </summary>
        public bool IsReady
        {
            get;
            private set;
        }

        /// <summary>
        /// 启动过程中是否成功
        /// </summary>
        public bool Success
        {
            get
            {
                // Only meaningful once IsReady is true, because the startup task may still append
                // errors; before that it can report true and later turn false.
                return _error_list.Count == 0;
            }
        }

        /// <summary>
        /// 服务器是否忙碌
        /// </summary>
        public bool IsBusying
        {
            get;
            private set;
        }

        /// <summary>
        /// 服务器忙碌信息
        /// </summary>
        public string BusyingMsg
        {
            get;
            private set;
        }
        #endregion

        #region 插件和路由
        /// <summary>
        /// 插件加载配置
        /// </summary>
        private List<PluginConfig> _plugins = new List<PluginConfig>();

        /// <summary>
        /// 获取插件配置
        /// </summary>
        public PluginConfig[] Plugins
        {
            get
            {
                // Returns a snapshot, so a foreach over it is unaffected by later AddRange or
                // Clear calls on the list.
                return _plugins.ToArray();
            }
        }
        #endregion

        #region 应用程序
        /// <summary>
        /// 应用程序对象
        /// </summary>
        private HttpApplication _application;

        /// <summary>
        /// 获取应用程序对象
        /// </summary>
        public HttpApplication Application
        {
            get
            {
                return _application;
            }
        }
        #endregion

        #region 缓存服务
        /// <summary>
        /// 缓存服务
        /// </summary>
        private ICacheProvider _cacheService = new MemoryCacheProvider("TORLADOR_SYSTEM");

        /// <summary>
        /// 获取或设置缓存服务
        /// </summary>
        internal ICacheProvider CacheService
        {
            get
            {
                return _cacheService;
            }
            set
            {
                _cacheService = value;
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to the HttpApplication events so that each finished or failed request writes
        /// a log entry and releases a busy flag owned by its thread.
        /// </summary>
        private WebApplication(HttpApplication application, string title, string loginUrl)
        {
            _application = application;
            SysTitle = title;
            LoginUrl = loginUrl;

            IsBusying = false;
            BusyingMsg = "";

            // A busy flag set with once=true inside a request is released when that request ends,
            // provided the end runs on the thread that set it.
            _application.EndRequest += Application_RequestCompleted;
            _application.Error += Application_Error;
        }

        #region 系统事件方法
        /// <summary>
        /// Writes one web-level info entry inside its own capture, and does nothing when no
        /// ILogService is registered.
        /// </summary>
        private void Application_BeginRequest(object sender, EventArgs e)
        {
            ILogService _log = ServicesContainer.GetService<ILogService>();//记录Web应用程序级别的日志
            if (_log != null)
            {
                _log.BeginCapture("");
                _log.Info("BeginRequest", "", 0, LogSourceType.Web);
                _log.CommitCapture();
            }
        }

        private void Application_EndRequest(object sender, EventArgs e)
        {
            EndBusying();
        }

        private void Application_RequestCompleted(object sender, EventArgs e)
        {
            ILogService _log = ServicesContainer.GetService<ILogService>();//记录Web应用程序级别的日志
            if (_log != null)
            {
                _log.BeginCapture("");
                _log.Info("RequestCompleted", "", 0, LogSourceType.Web);
                _log.CommitCapture();
            }
            // Runs whether or not a log service exists, so the busy flag is cleared even without
            // logging.
            EndBusying();
        }

        /// <summary>
        /// Clears the busy flag first, then writes a plain info entry without opening a capture.
        /// </summary>
        private void Application_Error(object sender, EventArgs e)
        {
            EndBusying();
            ILogService _log = ServicesContainer.GetService<ILogService>();//记录Web应用程序级别的日志
            if (_log != null)
            {
                _log.Info("Application Error", "", 0, LogSourceType.Web);
            }
        }
        #endregion

        #region 配置
        /// <summary>
        /// 初始化启动配置
        /// </summary>
        /// <param name="initialInvoke">初始化调用方法</param>
        private void InitialConfig(ApplicationInitial initialInvoke)
        {
            // IsReady is cleared before the task starts, so InstanceIsReady stays false until the
            // plugin pass below has finished.
            IsReady = false;
            StartTime = DateTime.Now.ToLongTimeStamp();
            // The work runs on a separate task and InitialConfig returns at once, so Initial
            // returns before the callback or any plugin has run; callers wait on InstanceIsReady.
            Task task = new Task(()=> {
                if (initialInvoke != null)
                {
                    // A throwing callback is recorded, not rethrown, and plugin set-up still
                    // proceeds; with no earlier errors the entry reads "1-启动异常：" followed by the
                    // exception text.
                    try
                    {
                        initialInvoke();
                    }
                    catch (System.Exception ex)
                    {
                        _error_list.Add(string.Format("{0}-启动异常：{1}", _error_list.Count + 1, ex.ToString()));
                    }
                }

                // Plugins returns a snapshot copy; LoadPlugins waits on the same lock until IsReady
                // is set, so plugins it adds are initialised either here or by LoadPlugins.
                lock (_plugins)
                {
                    if (Plugins != null)
                    {
                        foreach (var plugin in Plugins)
                        {
                            if (plugin != null)
                            {
                                // Each plugin is set up in three steps in this order; a failure is
                                // recorded without stopping the other plugins, and a plugin that
                                // fails in Initial skips its caching and route registration.
                                try
                                {
                                    plugin.Initial();
                                    plugin.CacheModelTypes();
                                    plugin.RegistControllers(plugin.ControllerPath);
                                }
                                catch (System.Exception ex)
                                {
                                    _error_list.Add(string.Format("{0}-插件异常：{1}", _error_list.Count + 1, ex.ToString()));
                                }
                            }
                            else
                            {
                                // A null entry is counted as an error rather than skipped
                                // silently.
                                _error_list.Add(string.Format("{0}-插件异常：{1}", _error_list.Count + 1, "插件列表存在空对象"));
                            }
                        }
                    }
                    IsReady = true;
                }
                // Taken after the lock is released, so the difference of the two stamps covers
                // both the callback and the plugin pass.
                EndTime = DateTime.Now.ToLongTimeStamp();

                ILogService _log = ServicesContainer.GetService<ILogService>();//记录Web应用程序级别的日志
                if (_log != null)
                {
                    _log.BeginCapture("");
                    // Every collected error is logged with code -9999 as a system-launch error,
                    // followed by one info entry with the elapsed time, all within one capture.
                    foreach (var err in _error_list)
                    {
                        _log.Error(err, "", "-9999", Exception.OperationType.SystemLaunch, LogSourceType.Web);
                    }
                    _log.Info("启动耗时(毫秒):" + (EndTime - StartTime), "", 0, LogSourceType.Web);
                    _log.CommitCapture();
                }
            });
            task.Start();
        }
        #endregion

        #region 缓存
        /// <summary>
        /// 缓存全局缓存
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        /// <param name="value">缓存的实际对象</param>
        /// <param name="expireAt">到期时间</param>
        internal void AddCache(string key, Object value, DateTime expireAt)
        {
            this._cacheService.Put<object>(key, value, expireAt);
        }
        /// <summary>
        /// 缓存全局缓存
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        /// <param name="value">缓存的实际对象</param>
        internal void AddCache(string key, Object value)
        {
            // Without an expiry, the provider's own MaxExpireAt is used, so the entry lives as
            // long as that provider allows.
            this._cacheService.Put<object>(key, value, this._cacheService.MaxExpireAt);
        }
        /// <summary>
        /// 缓存全局缓存
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        /// <param name="value">缓存的实际对象</param>
        /// <param name="timespan">相对到期时间（相对于现在的偏移量，精确到毫秒（微秒除以1000））</param>
        internal void AddCache(string key, Object value, long timespan)
        {
            // timespan is milliseconds from now: 5000 gives an expiry five seconds after the call,
            // and a negative value gives a time already past.
            AddCache(key, value, DateTime.Now.AddMilliseconds(timespan));
        }
        #endregion

        #region 繁忙时标记和结束标记
        /// <summary>
        /// The flag and message are shared by the whole application; with once=true the current
        /// managed thread id is stored in the CallContext, so that only the same thread can later
        /// clear it with EndBusying(true).
        /// </summary>
        public void SetBusying(string msg, bool once = true)
        {
            IsBusying = true;
            BusyingMsg = msg;
            if (once)
            {
                CallContext.SetData("sys_is_busying_id", Thread.CurrentThread.ManagedThreadId);
            }
        }
        public void EndBusying(bool once = true)
        {
            // Returning early when not busy leaves the per-request handlers nothing to do on the
            // usual path.
            if (!IsBusying)
            {
                return;
            }

            if (once)
            {
                // No stored id means the flag was set with once=false or from another call
                // context; then EndBusying(true) leaves the flag set and only EndBusying(false)
                // clears it. Example: SetBusying("x", false) followed by EndApplicationBusying()
                // keeps IsBusying true.
                object threadId = CallContext.GetData("sys_is_busying_id");
                if (threadId == null)
                {
                    return;
                }
                // A different thread id also leaves the flag unchanged; the stored id is removed
                // only when the flag is actually cleared.
                if ((int)threadId == Thread.CurrentThread.ManagedThreadId)
                {
                    IsBusying = false;
                    BusyingMsg = "";
                    CallContext.SetData("sys_is_busying_id", null);
                }
            }
            else
            {
                // once=false clears the flag whichever thread set it, and leaves any stored thread
                // id in place.
                IsBusying = false;
                BusyingMsg = "";
            }
        }
        #endregion

        #region 缓存读取与移除
        /// <summary>
        /// getcacheService值
        /// </summary>
        /// <typeparam name="T">缓存对象类型</typeparam>
        /// <param name="key">关键字，唯一键</param>
        /// <returns>缓存的对象</returns>
        internal T GetCacheData<T>(string key)
        {
            return _cacheService.GetValue<T>(key);
        }

        /// <summary>
        /// 移除cacheService
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        internal void Remove(string key)
        {
            _cacheService.Remove(key);
        }

        /// <summary>
        /// 清理cacheService
        /// </summary>
        internal void RemoveAll()
        {
            // Clears only the current provider; a provider replaced earlier by SetCacheService
            // keeps its entries.
            _cacheService.Clear();
        }
        #endregion

        /// <summary>
        /// 当前应用实例是否已经初始化完成
        /// </summary>
        public static bool InstanceIsReady
        {
            get
            {
                // Returns false rather than throwing when Initial has not run yet, and stays false
                // until the startup task sets IsReady.
                return WebApplication.Instance != null && WebApplication.Instance.IsReady;
            }
        }
        /// <summary>
        /// 新增全局缓存，如果key已存在，则覆盖
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        /// <param name="value">缓存的实际对象</param>
        /// <param name="expireAt">到期时间</param>
        public static void AddGlobalCache(string key, Object value, DateTime expireAt)
        {
            WebApplication._instance.AddCache(key, value, expireAt);
        }
        /// <summary>
        /// 新增全局缓存，如果key已存在，则覆盖
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        /// <param name="value">缓存的实际对象</param>
        public static void AddGlobalCache(string key, Object value)
        {
            WebApplication._instance.AddCache(key, value);
        }
        /// <summary>
        /// 新增全局缓存，如果key已存在，则覆盖
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        /// <param name="value">缓存的实际对象</param>
        /// <param name="timespan">相对到期时间（相对于现在的偏移量，精确到毫秒（微秒除以1000））</param>
        public static void AddGlobalCache(string key, Object value, long timespan)
        {
            // Same conversion as AddCache with a long: timespan is milliseconds added to the
            // current local time.
            WebApplication._instance.AddCache(key, value, DateTime.Now.AddMilliseconds(timespan));
        }
        /// <summary>
        /// 移除全局缓存
        /// </summary>
        /// <param name="key">关键字，唯一键</param>
        public static void RemoveGlobalCache(string key)
        {
            WebApplication._instance.Remove(key);
        }
        /// <summary>
        /// 清理全局缓存
        /// </summary>
        public static void ClearGlobalCache()
        {
            WebApplication._instance.RemoveAll();
        }
        /// <summary>
        /// getcacheService值
        /// </summary>
        /// <typeparam name="T">缓存对象类型</typeparam>
        /// <param name="key">关键字，唯一键</param>
        /// <returns>缓存的对象</returns>
        public static T GetGlobalCache<T>(string key)
        {
            return WebApplication._instance.GetCacheData<T>(key);
        }

        /// <summary>
        /// 标记应用程序是否处于繁忙状态
        /// </summary>
        /// <param name="msg">繁忙信息</param>
        public static void SetApplicationBusying(string msg)
        {
            // Uses once=true, so the flag is tied to the calling thread and is cleared by that
            // thread's EndApplicationBusying or by the end of its request.
            WebApplication.Instance.SetBusying(msg);
        }

        /// <summary>
        /// 标记应用程优质否完成某事
        /// </summary>
        public static void EndApplicationBusying()
        {
            WebApplication.Instance.EndBusying();
        }

        #region 初始化与插件
        /// <summary>
        /// 初始化配置
        /// </summary>
        /// <param name="application">应用程序对象</param>
        /// <param name="initialInvoke">配置初始化回调方法</param>
        /// <param name="title">系统标题</param>
        /// <param name="loginUrl">登录功能链接，参考UserController/Login</param>
        public static void Initial(HttpApplication application, ApplicationInitial initialInvoke, string title = "[XXX]", string loginUrl = "#")
        {
            // The check comes before anything is created, so a null callback leaves any previous
            // instance and registered services untouched.
            if (initialInvoke == null)
            {
                throw new ArgumentNullException("initialInvoke");
            }
            // The exception-handling service is registered before the instance exists, so it is in
            // place when the background startup begins.
            ServicesContainer.AddService(new ExceptionHandleService(false));
            _instance = new WebApplication(application, title, loginUrl);
            // Returns as soon as the startup task is started; see InstanceIsReady.
            WebApplication.Instance.InitialConfig(initialInvoke);
        }

        /// <summary>
        /// 设置全局缓存提供程序
        /// </summary>
        /// <param name="cacheService">缓存服务提供程序</param>
        public static void SetCacheService(ICacheProvider cacheService)
        {
            // Replaces the provider for all later global cache calls; entries held by the old
            // provider are not copied over.
            WebApplication.Instance.CacheService = cacheService;
        }

        /// <summary>
        /// 挂载插件
        /// </summary>
        /// <param name="plugins">插件配置</param>
        public static void LoadPlugins(params PluginConfig[] plugins)
        {
            bool ready;
            // A null plugins argument makes AddRange throw ArgumentNullException before anything
            // is added.
            lock (WebApplication.Instance._plugins)
            {
                WebApplication.Instance._plugins.AddRange(plugins);
                ready = WebApplication.Instance.IsReady;
            }
            // When startup has already finished, set-up runs on the caller's thread, and, unlike
            // in the startup pass, an exception from a plugin propagates to the caller and stops
            // the remaining plugins.
            if (ready)
            {
                foreach (var plugin in WebApplication.Instance.Plugins)
                {
                    plugin.Initial();
                    plugin.CacheModelTypes();
                    plugin.RegistControllers(plugin.ControllerPath);
                }
            }
        }

        /// <summary>
        /// 清除挂载的插件
        /// </summary>
        public static void ClearPlugins()
        {
            // Removes the configurations from the list only; routes already registered for those
            // plugins stay in RouteTable.
            WebApplication.Instance._plugins.Clear();
        }
        #endregion

        #region 路由控制
        /// <summary>
        /// 按处理程序类型名称注册路由
        /// </summary>
        /// <param name="handler">处理程序</param>
        public static void RegistController(BaseHttpHandler handler)
        {
            // Worked example: OrderHandler becomes Order, OrderController becomes Order, and
            // OrderControllerHandler loses Handler and then Controller to become Order; the suffix
            // match ignores case, but the kept part keeps its casing.
            string handlerName = handler.GetType().Name;
            if (handlerName.ToLower().EndsWith("handler"))
            {
                handlerName = handlerName.Substring(0, handlerName.Length - 7);
            }
            if (handlerName.ToLower().EndsWith("controller"))
            {
                handlerName = handlerName.Substring(0, handlerName.Length - 10);
            }
            RegistController(handlerName, handler);
        }

        /// <summary>
        /// 插件加载时注册路由
        /// </summary>
        /// <param name="handlerName">处理程序名称</param>
        /// <param name="handlerType">处理程序类型</param>
        public static void RegistController(string handlerName, Type handlerType)
        {
            // IsSubclassOf is false for BaseHttpHandler itself, so only derived types pass;
            // Activator then needs a public parameterless constructor.
            if (!handlerType.IsSubclassOf(typeof(BaseHttpHandler)))
            {
                throw new System.Exception($"handlerType必须继承Rsd.Melbetro.Web.Controllers.{nameof(BaseHttpHandler)}。");
            }
            BaseHttpHandler handler = (BaseHttpHandler)Activator.CreateInstance(handlerType);
            RegistController(handlerName, handler);
        }
        /// <summary>
        /// 插件加载时注册路由
        /// </summary>
        /// <param name="handlerName">处理程序名称</param>
        /// <param name="handler">处理程序</param>
        public static void RegistController(string handlerName, BaseHttpHandler handler)
        {
            // Supplies the default value of the action route parameter from the handler's
            // DefaultAction.
            RouteValueDictionary defs = new RouteValueDictionary(new
            {
                action = handler.DefaultAction
            });
            // The write lock keeps route lookups by concurrent requests from seeing the collection
            // while it changes, which matters because plugins can be loaded after startup.
            using (RouteTable.Routes.GetWriteLock())
            {
                try
                {
                    // Slashes are trimmed from both parts, which are then joined by one:
                    // handlerName "/Order/" with RoutePath "/{action}" gives the pattern
                    // "Order/{action}"; the handler itself is passed as the route handler.
                    RouteTable.Routes.Add(new Route($"{handlerName.Trim('/')}/{handler.RoutePath.Trim('/')}", defs, handler));
                    return;
                }
                catch (System.Exception ex)
                {//在某些情况下路由注册可能抛出异常，但是不影响正常访问
                    // A failed registration is reported with code W9004 and added to the error
                    // list when an instance exists; the null-conditional skips the whole Add,
                    // including its Instance._error_list.Count argument, when Initial has not run.
                    ExtendMethods.SubmitError(ErrorCodes.W9004, handler.GetType().FullName, ex.ToString());
                    Instance?._error_list.Add(string.Format("{0}-注册异常:{1}", Instance._error_list.Count + 1, ex.ToString()));
                }
            }
        }
        /// <summary>
        /// 插件加载时注册路由（公开）
        /// </summary>
        /// <typeparam name="T">处理程序类型</typeparam>
        /// <param name="handlerName">处理程序名称</param>
        public static void RegistController<T>(string handlerName) where T : BaseHttpHandler, new()
        {
            // Same as the handler overload, but creates the handler with new T() and reports
            // failures under typeof(T).FullName.
            T handler = new T();
            RouteValueDictionary defs = new RouteValueDictionary(new
            {
                action = handler.DefaultAction
            });
            using (RouteTable.Routes.GetWriteLock())
            {
                try
                {
                    RouteTable.Routes.Add(new Route($"{handlerName.Trim('/')}/{handler.RoutePath.Trim('/')}", defs, handler));
                    return;
                }
                catch (System.Exception ex)
                {//在某些情况下路由注册可能抛出异常，但是不影响正常访问
                    ExtendMethods.SubmitError(ErrorCodes.W9004, typeof(T).FullName, ex.ToString());
                    Instance?._error_list.Add(string.Format("{0}-注册异常:{1}", Instance._error_list.Count + 1, ex.ToString()));
                }
            }
        }
        #endregion
    }
}
