/*
 * Keeps a process-wide registry of service instances and per-session copies, and makes every
 * lookup depend on a license expiry value. Global services are stored in _globalEntryContainer by
 * their Token. Two lookup maps point at them, one keyed by escaped type name and one by type GUID,
 * and each map entry carries a VFlag timestamp; a lookup returns null once that timestamp is not
 * later than now. A session container lives in a per-thread named data slot created by NewSession;
 * it holds Session-scope services, tracked in a DataTable plus a per-type cache. A Regist method
 * must set the project id before AddServices stores anything, and DeCode moves _v_flag and every
 * map entry's VFlag to the decoded license expiry.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.License;
using Torlador.Melbetro.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Exception = System.Exception;

namespace Torlador.Melbetro.Containers
{
    using Exception = System.Exception;
    /// <summary>
    /// Static members hold the global registry and license state shared by the whole process; each
    /// instance is one session container.
    /// </summary>
    public class ServicesContainer : IServicesContainer, IServiceProvider, IDisposable
    {
        /// <summary>
        /// Stays empty until RegistRemote, RegistFile or RegistCode sets it; while empty,
        /// AddServices ignores its input and ProjectId throws.
        /// </summary>
        private static string _projectId = "";

        private static string _applicationEntryId = "";

        private static ApplicationType _appType = ApplicationType.ConsoleApplication;

        /// <summary>
        /// 私有全局服务实体存储容器
        /// </summary>
        private static Container<IService> _globalEntryContainer = new Container<IService>("服务(IService)实体存储容器", true);

        /// <summary>
        /// 名称映射
        /// <para>key:</para>
        /// <para>IService实现类名称(service.Name)</para>
        /// </summary>
        private static ConcurrentDictionary<string, ServiceEntityInfo> _name_mapping = null;

        /// <summary>
        /// GUID映射
        /// <para>key:</para>
        /// <para>IService实现类的GUID(service.GUID)</para>
        /// </summary>
        private static ConcurrentDictionary<string, ServiceEntityInfo> _guid_mapping = null;

        /// <summary>
        /// Starts at the timestamp 20 minutes after type initialization, and each new map entry
        /// copies it, so services added before a license is decoded are found only until that
        /// moment. DeCode replaces it with the license expiry. A value of zero or below makes
        /// GetService report the license error, and it is always compared with
        /// DateTimeExtension.ToShortTimeStamp(DateTime.Now).
        /// </summary>
        private static int _v_flag = DateTimeExtension.ToShortTimeStamp(DateTime.Now.AddMinutes(20));

        /// <summary>
        /// Expiry date text in yyyy-MM-dd form, set by DeCode on every path; while it is empty,
        /// GetService raises neither the expiry warning nor the license error.
        /// </summary>
        private static string _v_dateTime = "";
        /// <summary>
        /// <para>注册码</para>
        /// </summary>
        private static string _licenseCode = "";

        /// <summary>
        /// Kept together with _registUrl so the timer handler can repeat the remote registration
        /// with the same values.
        /// </summary>
        private static string _key = "";
        private static string _registUrl = "";

        public static string ProjectId
        {
            get
            {
                // Null, empty and whitespace-only ids all throw, so any lookup that falls back to
                // ProjectId fails before registration.
                if (string.IsNullOrWhiteSpace(_projectId) || string.IsNullOrEmpty(_projectId))
                    throw new Exception("ProjectId为空，使用该框架前，必须先引用方法Regist注册产品。");
                return _projectId;
            }
        }

        /// <summary>
        /// Created once by RegistRemote with a 24-hour interval.
        /// </summary>
        private static System.Timers.Timer _timer = null;
        /// <summary>
        /// Each of these two flags becomes true the first time its condition is reported, so
        /// GetService logs the license error and the expiry warning at most once per process.
        /// </summary>
        private static bool IsLicenseError { get; set; } = false;

        private static bool IsLicenseWarn { get; set; } = false;

        public static string ExpireAt { get { return _v_dateTime; } }
        public static string RegistMessage { get; private set; }

        static ServicesContainer()
        {
            _name_mapping = new ConcurrentDictionary<string, ServiceEntityInfo>();
            _guid_mapping = new ConcurrentDictionary<string, ServiceEntityInfo>();
            // _projectId is still empty here, so AddServices returns at once and this call only
            // leaves both maps empty.
            InitialGlobal();

            IsLicenseError = false;
            IsLicenseWarn = false;
        }

        /// <summary>
        /// 初始化全局实体映射
        /// </summary> 
        private static void InitialGlobal()
        {
            _name_mapping.Clear();
            _guid_mapping.Clear();
            // Clears both maps, then passes each stored entry back through AddServices.
            foreach (var key in _globalEntryContainer.GetKeys())
            {
                IService service = _globalEntryContainer.Get(key.ToString())!;
                AddServices(service);
            }
        }

        /// <summary>
        /// 新建会话的服务容器
        /// </summary>
        /// <param name="sessionId">为空时，使用本机物理地址计算得出哈希值作为sessionID</param>
        /// <param name="user">使用当前用户的userid</param>
        public static void NewSession(string sessionId, string user = "")
        {
            // The id must be non-empty. It is also stored, lower-cased, as this thread's session
            // id, so parameterless GetService calls on this thread resolve through the session.
            if (string.IsNullOrEmpty(sessionId)) throw new ArgumentNullException("sessionId", "ServicesContainer的NewSession方法参数");
            ServicesContainer.SetSessionId(sessionId);
            var slotName = "services_" + sessionId.ToLower();
            // Named data slots hold separate data per thread, so the session container is visible
            // only on the thread that called NewSession. A second call with the same id on that
            // thread keeps the existing container and its services.
            var slot = Thread.GetNamedDataSlot(slotName);
            var servicesContainer = (ServicesContainer)Thread.GetData(slot);
            
            if (servicesContainer == null)
            {
                servicesContainer = new ServicesContainer(string.IsNullOrEmpty(sessionId) ? Guid.NewGuid().ToString() : sessionId, user);
                Thread.SetData(slot, servicesContainer);
            }
        }

        /// <summary>
        /// Session完成释放
        /// </summary>
        public static void DestroySession()
        {
            // A thread without a session id has nothing to release.
            string sessionId = GetSessionId();
            if (string.IsNullOrEmpty(sessionId)) return;
            ServicesContainer.DestroySession(sessionId);
        }

        /// <summary>
        /// Session完成释放
        /// </summary>
        /// <param name="sessionId"></param>
        public static void DestroySession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId)) throw new ArgumentNullException("sessionId", "ServicesContainer的DestroySession方法参数");
            //写Session日志
            var log = ServicesContainer.GetService<ILogService>(null, sessionId);
            // Commits the session's log capture before the container is released.
            log!.CommitCapture();

            //释放Session服务实例
            var slotName = "services_" + sessionId.ToLower();
            var slot = Thread.GetNamedDataSlot(slotName);
            ServicesContainer servicesContainer = (ServicesContainer)Thread.GetData(slot);
            if (servicesContainer != null)
            {
                // Dispose releases the entry container and Clear then drops the mapping rows and
                // the per-type cache; the container object itself stays in the thread slot.
                servicesContainer.Dispose();
                servicesContainer.Clear();
            }

            // Commits again after the release; this lookup now runs against the cleared session
            // container.
            ServicesContainer.GetService<ILogService>(null, sessionId)!.CommitCapture();
        }

        /// <summary>
        /// 增加全局服务
        /// </summary>
        /// <param name="services"></param>
        public static void AddServices(params IService[] services)
        {
            // Services are only registered after a Regist method has set the project id; before
            // that, and for the literal "{}", the call does nothing.
            if (string.IsNullOrEmpty(_projectId) || _projectId == "{}")
            {
                return;
            }
            foreach (IService item in services)
            {
                // Null items are skipped without a report.
                if (item == null)
                    continue;
                // Failures while storing the entry are swallowed, and the interface mappings below
                // are written anyway, so a duplicate Token still remaps this item's interfaces to
                // that Token.
                try
                {
                    ServicesContainer.AddGlobalServiceEntry(item);
                }
                catch { }
                // Each implemented interface that itself extends IService (matched by full name,
                // ignoring case) gets name and GUID mappings keyed by the interface and pointing
                // at the same Token; this is how GetService(typeof(ISomeService)) finds the
                // implementing instance.
                foreach (Type type in item.GetType().GetInterfaces())
                    if (type.GetInterface(typeof(IService).FullName!, true) != null)
                    {
                        try
                        {
                            ServicesContainer.AddGlobalServiceMapping(item.Token, type.FullName!, type.TypeGuid().ToString(), true, item.LifeScope);
                        }
                        catch { }
                    }
            }
        }

        private static void AddGlobalServiceEntry(IService service)
        {
            // The first entry with a Token wins; a later one with the same Token is reported
            // through ExceptionHook with SERVICE_ID_EXIST_FORMAT and is not stored.
            if (!_globalEntryContainer.ContainsKey(service.Token))
            {
                _globalEntryContainer.Add(service.Token, service);
                string name = service.GetType().FullName!;
                string serviceId = service.GetType().TypeGuid().ToString();
                // Maps the concrete class itself, with isInterface false.
                ServicesContainer.AddGlobalServiceMapping(service.Token, name, serviceId, false, service.LifeScope);
                // Raised only for newly stored entries, synchronously on the thread that adds
                // them.
                if (AfterAddService != null)
                {
                    AfterAddService(service, new AfterAddServiceEventArgs(name, service.Token, service.GetType(), service.LifeScope, ""));
                }
            }
            else
            {
                new ExceptionHook<MetaCodes>(MetaCodes.SERVICE_ID_EXIST_FORMAT, service.Token).Submit(OperationType.CommitAndError, LogSource.Operation);
            }
        }

        public static event EventHandler<AfterAddServiceEventArgs>? AfterAddService;

        /// <summary>
        /// 设置线程会话Id
        /// </summary>
        /// <param name="sessionId"></param>
        public static void SetSessionId(string sessionId)
        {
            // The slot name includes the managed thread id, and slot data is per thread as well,
            // so each thread sees only its own session id.
            int threadId = Thread.CurrentThread.ManagedThreadId;
            Thread.SetData(Thread.GetNamedDataSlot("session_id_" + threadId.ToString()), sessionId.ToLower());
        }

        /// <summary>
        /// 获取线程会话Id
        /// </summary>
        /// <returns></returns>
        public static string GetSessionId()
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;
            object? obj = Thread.GetData(Thread.GetNamedDataSlot("session_id_" + threadId.ToString()));
            if (obj != null)
                return (string)obj;
            // Returns "" when this thread never called SetSessionId.
            return "";
        }
        private static void AddGlobalServiceMapping(string entryId, string serviceTypeName, string serviceTypeGuid, bool isInterface, ServiceLifeScope proxcy)
        {
            // An empty entryId throws, while an empty type name is silently ignored.
            if (string.IsNullOrEmpty(entryId))
                throw new ArgumentNullException("entryId");
            if (string.IsNullOrEmpty(serviceTypeName))
                return;
            // Brackets characters that have meaning in filter text: each of [ + \ | ( ) ^ * " ] ~
            // and the range #-& (#, $, %, &) is wrapped in brackets, and a quote is doubled, so
            // "Outer+Inner" becomes "Outer[+]Inner". GetServiceEntryByTypeName applies the same
            // replacement, so lookups and stored keys match.
            string serviceTypeName2 = Regex.Replace(serviceTypeName, @"[\[\+\\\|\(\)\^\*\""\]'%~#-&]", match => match.Value == "'" ? "''" : "[" + match.Value + "]");
            string serviceId = serviceTypeGuid.ToString();
            ServiceEntityInfo? serviceEntry;
            // Removing and then adding makes the last registration for a name win; if TryRemove
            // fails because another thread removed the key first, no new entry is written.
            bool result = _NameMapping.ContainsKey(serviceTypeName2);
            if (result)
            {
                result = _NameMapping.TryRemove(serviceTypeName2, out serviceEntry);
            }
            else
            {
                result = true;
            }
            if (result)
            {
                // The new entry takes the current _v_flag as its VFlag.
                _NameMapping.TryAdd(serviceTypeName2, new ServiceEntityInfo(_v_flag) { EntryId = entryId, ServiceTypeName = serviceTypeName, ServiceTypeGUID = serviceTypeGuid, IsInterface = isInterface, Proxcy = proxcy });
            }

            ServiceEntityInfo? serviceEntry2;
            // GUID keys are the plain GUID string, without the escaping used for names.
            bool result2 = _GuidMapping.ContainsKey(serviceId);
            if (result2)
            {
                result2 = _GuidMapping.TryRemove(serviceId, out serviceEntry2);
            }
            else
            {
                result2 = true;
            }
            if (result2)
            {
                _GuidMapping.TryAdd(serviceId!, new ServiceEntityInfo(_v_flag) { EntryId = entryId, ServiceTypeName = serviceTypeName, ServiceTypeGUID = serviceTypeGuid, IsInterface = isInterface, Proxcy = proxcy });
            }

        }

        private static ConcurrentDictionary<string, ServiceEntityInfo> _NameMapping
        {
            get
            {
                return _name_mapping;
            }
        }
        private static ConcurrentDictionary<string, ServiceEntityInfo> _GuidMapping
        {
            get
            {
                return _guid_mapping;
            }
        }

        /// <summary>
        /// 鉴权方法（未找到时返回null）
        /// </summary>
        public static T GetService<T>() where T : IService
        {
            // Returns default(T), which is null for reference types, when nothing is found or the
            // found instance is not a T.
            return GetService<T>(default(T));
        }

        /// <summary>
        /// 鉴权方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetService<T>(T defaultValue) where T : IService
        {
            // Without a thread session id the project id serves as the session id, so this throws
            // before registration.
            string sessionId = ServicesContainer.GetSessionId();
            if (string.IsNullOrEmpty(sessionId))
                sessionId = ProjectId;
            return GetService<T>(defaultValue, sessionId);
        }

        /// <summary>
        /// 鉴权方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultValue"></param>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public static T GetService<T>(T defaultValue, string sessionId) where T : IService
        {
            T result = defaultValue;
            // When the found service is not a T, defaultValue is returned, and a separate task
            // logs S906 with both type GUIDs lower-cased.
            IService? t = ServicesContainer.GetService(typeof(T), sessionId);
            if (t != null && t is T)
                result = (T)(object)t;
            if (t != null && !(t is T))
            {
                string targetType = typeof(T).TypeGuid()!.ToString().ToLower();
                string factType = t.GetType().TypeGuid()!.ToString().ToLower();
                Task.Factory.StartNew(() =>
                {
                    var log = ServicesContainer.GetService<ILogService>(null);
                    log!.BeginCapture("");
                    log.Error(MetaCodes.S906, targetType, factType);//服务类型注册不一致，注册类型为{0}, 实际类型为{1}。
                    log.CommitCapture();
                });
            }
            return result;
        }

        public static IService? GetService(Type service)
        {
            string sessionId = ServicesContainer.GetSessionId();
            if (string.IsNullOrEmpty(sessionId))
                sessionId = ProjectId;
            return GetService(service, sessionId);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="serviceTypeFullName">服务类型(typeName)全名</param>
        /// <returns></returns>
        public static IService? GetService(string serviceTypeFullName)
        {
            return ServicesContainer.GetServiceEntryByTypeName(serviceTypeFullName);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="service"></param>
        /// <param name="sessionId">使用本机物理地址计算得出哈希值作为sessionID</param>
        /// <returns></returns>
        public static IService? GetService(Type service, string sessionId)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            // Uses the registered exception service when one exists, otherwise builds a
            // console-and-log one, so the hooks below always have a handler.
            IExceptionService? exceptionService = (IExceptionService?)GetServiceEntryByTypeName(typeof(IExceptionService).FullName!);
            if (exceptionService == null)
                exceptionService = new ExceptionService(new ExceptionObjectContainerService(),
                    new ConsoleExceptionHandlerService(new LogService(LogLevel.Error, false)),
                    new LogExceptionHandlerService());
            IService? result = null;
            if (!string.IsNullOrEmpty(sessionId))
            {
                // Only the calling thread's slot is read; on other threads this is null and the
                // lookup falls to the global map.
                ServicesContainer? servicesContainer = (ServicesContainer?)Thread.GetData(Thread.GetNamedDataSlot("services_" + sessionId!.ToLower()));
                if (servicesContainer != null)
                {
                    // Exist matches rows by type full name, so a type can be found through its
                    // class row or an interface row.
                    if (servicesContainer.Exist(service))
                    {
                        result = servicesContainer.Get(service);
                    }
                    else//查找全局/池
                    {
                        // A global Session-scope entry found here is added to this session as the
                        // same instance, whereas the instance Get(Type) adds a Clone.
                        result = ServicesContainer.GetServiceEntryByTypeGuid(service.TypeGuid().ToString());
                        if (result != null && result.LifeScope == ServiceLifeScope.Session)
                            servicesContainer.Add(result);
                    }
                }
            }
            if (result == null)
            {
                //未注册session级服务，直接查找Global
                result = ServicesContainer.GetServiceEntryByTypeGuid(service.TypeGuid().ToString());
            }
            // Reported once per instance: any service whose LifeScope is not the enum's default
            // value and whose SessionId equals the project id triggers S905, and IsProxcyError
            // stops later lookups from repeating the report.
            if (result is IService && result.LifeScope != default(ServiceLifeScope) && result.SessionId == ServicesContainer.ProjectId && !result.IsProxcyError)
            {
                result.IsProxcyError = true;
                new ExceptionHook<MetaCodes>(exceptionService, MetaCodes.S905, service.FullName!, result!.Token, result!.LifeScope.ToString()).Submit(OperationType.HiddenAndError, LogSource.Operation);
            }
            // Expiry warning: when _v_flag is earlier than the timestamp 15 days from now and a
            // date is known, S9998 is reported once per process; ConsoleLogProvider results never
            // trigger it.
            if (!ServicesContainer.IsLicenseWarn && result is not null && result is not ConsoleLogProvider && _v_flag > 0)//仅监测系统业务的Service
            {
                if (_v_flag < DateTimeExtension.ToShortTimeStamp(DateTime.Now.AddDays(15)) && !string.IsNullOrEmpty(_v_dateTime))
                {
                    ServicesContainer.IsLicenseWarn = true;
                    new ExceptionHook<MetaCodes>(exceptionService, MetaCodes.S9998, _v_dateTime).Submit(OperationType.HiddenAndError, LogSource.Operation);
                }
            }
            if (!ServicesContainer.IsLicenseError && result != null)//仅监测系统业务的Service
            {
                // A flag of zero or below, with a known date, reports S9999 once per process, but
                // the result is still returned.
                if (_v_flag == 0 || _v_flag < 0)
                {
                    if (!string.IsNullOrEmpty(_v_dateTime))
                    {
                        ServicesContainer.IsLicenseError = true;
                        new ExceptionHook<MetaCodes>(exceptionService, MetaCodes.S9999, _v_dateTime).Submit(OperationType.CommitAndError, LogSource.Operation);
                    }
                }
            }
            // A Session-scope service requested with an empty session id is reported with S904 and
            // still returned; the overloads that fill in the session id never pass an empty one.
            if (result is not null && result.LifeScope == ServiceLifeScope.Session && string.IsNullOrEmpty(sessionId))
            {
                new ExceptionHook<MetaCodes>(exceptionService, MetaCodes.S904, service.FullName!).Submit(OperationType.HiddenAndError, LogSource.Operation);
            }
            return result;
        }
        /// <summary>
        /// Returns null for an empty or unknown name, or when the mapping's VFlag is not later than
        /// now; otherwise it returns the global entry stored under the mapping's EntryId, which is
        /// the service Token.
        /// </summary>
        private static IService? GetServiceEntryByTypeName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;
            IService? result = null;
            string typeName2 = Regex.Replace(typeName, @"[\[\+\\\|\(\)\^\*\""\]'%~#-&]", match => match.Value == "'" ? "''" : "[" + match.Value + "]");
            ServiceEntityInfo? mapping = null;
            if (_NameMapping.ContainsKey(typeName2))
            {
                if (_NameMapping.TryGetValue(typeName2, out mapping))
                {
                    string guid = mapping.EntryId;
                    result = _globalEntryContainer.Get(guid);
                }
                // Example: a mapping added before registration has VFlag = initialization time +
                // 20 minutes, so 25 minutes after initialization this returns null until DeCode
                // raises VFlag.
                if (mapping.VFlag <= DateTimeExtension.ToShortTimeStamp(DateTime.Now))
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Same rules as the name lookup, keyed by the unescaped type GUID string.
        /// </summary>
        private static IService? GetServiceEntryByTypeGuid(string typeGuid)
        {
            IService? result = null;
            ServiceEntityInfo? mapping = null;
            if (_GuidMapping.ContainsKey(typeGuid))
            {
                if (_GuidMapping.TryGetValue(typeGuid, out mapping))
                {
                    string guid = mapping.EntryId;
                    result = _globalEntryContainer.Get(guid);
                }
                if (mapping.VFlag <= DateTimeExtension.ToShortTimeStamp(DateTime.Now))
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// 全局服务容器中是否存在指定的服务实例
        /// </summary>
        /// <returns></returns>
        public static bool ExistService(string serviceId)
        {
            // Checks only that the GUID key is present; VFlag expiry and the session container are
            // not consulted.
            return _GuidMapping.ContainsKey(serviceId);
        }
        /// <summary>
        /// 全局服务容器中是否存在指定的服务实体(T必须实现IService)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool ExistService<T>() where T : IService
        {
            // Runs the full session-aware lookup with a default fallback, so an expired or wrongly
            // typed service counts as absent.
            return ServicesContainer.GetService(default(T)!) != null;
        }

        /// <summary>
        /// 全局服务容器中是否存在指定的服务实体
        /// </summary>
        /// <returns></returns>
        public static bool ExistService(Type type)
        {
            // Also runs the full lookup, including its session and license reports.
            return ServicesContainer.GetService(type) != null;
        }


        /// <summary>
        /// Searches in widening order and returns the first hit: Type.GetType, then the entry
        /// assembly, then every loaded assembly by full name, and last every type of every loaded
        /// assembly by simple Name. An empty name throws, and null is returned when all passes
        /// fail.
        /// </summary>
        public static Type? FindTypeInGlobal(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                throw new ArgumentNullException("typeName");
            Type? type = null;
            type = Type.GetType(typeName);
            if (type != null)
                return type;
            if (Assembly.GetEntryAssembly() != null)
            {
                type = Assembly.GetEntryAssembly()!.GetType(typeName);
                if (type != null)
                    return type;
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            int assemblyCount = assemblies.Length;
            for (int i = 0; i < assemblyCount; i++)
            {
                type = assemblies[i].GetType(typeName);
                if (type != null)
                    break;
            }
            if (type != null)
                return type;
            // This pass compares Type.Name, so a short name can match a type in any namespace; the
            // first assembly in load order wins.
            for (int j = 0; j < assemblyCount; j++)
            {
                Type[] assemblyTypes = assemblies[j].GetTypes();
                int typeCount = assemblyTypes.Length;
                for (int k = 0; k < typeCount; k++)
                {
                    if (assemblyTypes[k].Name.Equals(typeName))
                    {
                        type = assemblyTypes[k];
                        break;
                    }
                }
                if (type != null)
                    break;
            }
            return type;
        }

        /// <summary>
        /// 打印全局服务容器的映射信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetMonitorInfo()
        {
            // One row per name-map entry, that is, one per registered class and one per
            // IService-derived interface.
            DataTable dbMapping = new DataTable();
            dbMapping.Columns.Add("name", typeof(string));
            dbMapping.Columns.Add("entryId", typeof(string));
            dbMapping.Columns.Add("serviceId", typeof(string));
            dbMapping.Columns.Add("interface", typeof(int));
            dbMapping.Columns.Add("proxcy", typeof(string));
            dbMapping.Columns.Add("instanceCount", typeof(int));
            dbMapping.Columns.Add("usingTimes", typeof(int));
            dbMapping.Columns.Add("vFlag", typeof(int));
            // The default only fills rows that give no value, and each row below supplies
            // entry.VFlag.
            dbMapping.Columns["vFlag"].DefaultValue = _v_flag;
            foreach (ServiceEntityInfo entry in _NameMapping.Values)
                dbMapping.Rows.Add(entry.ServiceTypeName, entry.EntryId, entry.ServiceTypeGUID, entry.IsInterface, entry.Proxcy, entry.InstanceCount, entry.UsingTimes, entry.VFlag);
            return dbMapping;
        }

        /// <summary>
        /// key:EntryId 
        /// </summary>
        internal static async void Regist(ApplicationOption option, string applicaionEntryId, ApplicationType type = ApplicationType.ConsoleApplication)
        {
            // This method is async void, so callers cannot await it. The LicenseCode and LocalFile
            // branches finish synchronously; the RemoteHost branch waits only for the task
            // described in RegistRemote.
            switch (option.RegistMethod)
            {
                case RegistMethodType.LicenseCode:
                    RegistCode(option.ProjectId, option.ProjectKey, option.RegistData, type);
                    break;
                case RegistMethodType.LocalFile:
                    RegistFile(option.ProjectId, option.ProjectKey, option.RegistData, type);
                    break;
                case RegistMethodType.RemoteHost:
                    await ServicesContainer.RegistRemote(option.ProjectId, option.ProjectKey, option.RegistData, applicaionEntryId, option.ConfigEnvironment, type);
                    break;
            }
        }

        /// <summary>
        /// 远程注册
        /// </summary>
        /// <param name="projectId">隶属方Code</param>
        /// <param name="projectKey">ProjectKey</param>
        /// <param name="registUrl">注册Url</param>
        /// <param name="applicationEntryId">flag</param>
        /// <param name="type"></param>
        /// <returns>过期时间</returns>
        /// <exception cref="Exception"></exception>
        internal static Task RegistRemote(string projectId,
            string projectKey, string registUrl = "http://license.example/project/v2/regist",
            string applicationEntryId = "",
            SystemEnvironment environment = SystemEnvironment.Production,
            ApplicationType type = ApplicationType.ConsoleApplication)
        {
            // Registering again with the same project id passes this check; a different id after
            // any earlier registration throws.
            if (!string.IsNullOrEmpty(_projectId) && _projectId != projectId)
            {
                RegistMessage = "已注册，请勿重复注册。";
                throw new Exception(RegistMessage);
            }
            // Ids shorter than 30 characters are rejected.
            if (string.IsNullOrWhiteSpace(projectId) || string.IsNullOrEmpty(projectId) || (projectId!.Length < 30))
            {
                RegistMessage = "参数projectId值无效。";
                throw new Exception(RegistMessage);
            }
            // State is stored before registUrl is checked, so an empty URL throws with the project
            // id already set.
            _projectId = projectId;
            _applicationEntryId = applicationEntryId;
            _appType = type;
            if (string.IsNullOrEmpty(registUrl))
            {
                RegistMessage = "参数registUrl值无效。";
                throw new Exception(RegistMessage);
            }
            _key = projectKey;
            _registUrl = registUrl;

            // The timer is created once, with an interval of 86,400,000 ms (24 hours); its Elapsed
            // handler reruns DoRegistRemote with the stored id, key, URL and entry id.
            if (_timer == null)
            {
                _timer = new System.Timers.Timer(86400000);
                _timer.Elapsed += _timer_Elapsed;
            }
            RegistMessage = "正在注册";
            // StartNew with an async lambda yields a task that completes when the lambda first
            // awaits, not when registration ends; the outcome shows up only in _licenseCode,
            // _v_dateTime and RegistMessage.
            return Task.Factory.StartNew(async () =>
            {
                // The first request's flag carries the entry id, the environment name, and a
                // comma-separated description of the machine, OS, runtime, process and user.
                var os = $"MachineName={Environment.MachineName},OS={Environment.OSVersion.ToString()},DotNetVersion={Environment.Version.ToString()},ProcessPath={Environment.ProcessPath},CurrentDirectory={Environment.CurrentDirectory},ProcessId={Environment.ProcessId},UserDomainName={Environment.UserDomainName},UserName={Environment.UserName},Is64BitProcess={Environment.Is64BitProcess},Is64BitOperatingSystem={Environment.Is64BitOperatingSystem}";
                bool _success = await ServicesContainer.DoRegistRemote(projectId, projectKey, registUrl, applicationEntryId + ",SystemEnvironment=" + environment.ToString() + "," + os);
                // If the first attempt stores no license code, a dedicated thread keeps retrying.
                if (string.IsNullOrEmpty(ServicesContainer._licenseCode))
                {
                    int _flag = 1;                 //已经在注册
                    int _max = 216000;          //注册最大次数 
                    // The thread body is an async lambda, so the thread ends at its first await
                    // and the loop continues on continuations.
                    Thread th = new Thread(async () =>
                    {
                        while (string.IsNullOrEmpty(ServicesContainer._licenseCode) && _flag < _max)
                        {
                            // After a call that reached the server without getting a code, the
                            // wait is 108,000,000 ms (30 hours); after a failed call it is 500 ×
                            // _flag ms, growing 500, 1000, 1500 ms and so on. The loop stops when
                            // a code is stored or _flag reaches 216000, and retries send the
                            // shorter flag of entry id, underscore and environment name.
                            Thread.Sleep(_success ? 108000000 : 500 * _flag);
                            _flag++;
                            RegistMessage = "正在注册（第" + _flag.ToString() + "次）";
                            _success = await ServicesContainer.DoRegistRemote(projectId, projectKey, registUrl, applicationEntryId + "_" + environment.ToString());
                        }
                    }
                        );
                    th.Start();
                }
            });
        }
        /// <summary>
        /// Returns false only when the HTTP call fails or throws; a server refusal, an empty code,
        /// a non-URL address or a response-parsing error all return true.
        /// </summary>
        private static async Task<bool> DoRegistRemote(string projectId,
            string key, string registUrl = "https://license.example/project/v2/regist",
            string flag = "0")
        {
            bool success = true;
            try
            {

                // An address without an http or https prefix sends no request.
                if (IsUrl(registUrl))
                {
                    // Trim('/') drops slashes at both ends of the address before the project id is
                    // appended, so a trailing slash does not double.
                    string lantavioRegUri = registUrl!.Trim('/') + "/" + projectId;

                    string respStr = "";
                    try
                    {
                        JsonObject dataInt = new JsonObject();
                        dataInt.Add("flag", flag);
                        // Posts a form-encoded body with a single flag field, passing 60 as the
                        // timeout argument.
                        HttpRequestResult result = await HttpHelper.HttpPostAsync(lantavioRegUri, dataInt.ToArray(), 60, "application/x-www-form-urlencoded");
                        if (result.Success)
                        {
                            respStr = result.Respone;
                        }
                        else
                        {
                            success = false;
                            respStr = result.Message;
                        }
                    }
                    catch (Exception err)
                    {
                        RegistMessage = RegistMessage + "==>" + err.Message;
                        success = false;
                    }

                    if (success)
                    {
                        // Expects JSON with success, data (the license code) and msg fields; a
                        // parse failure goes to the outer catch, which replaces RegistMessage with
                        // the exception text.
                        JsonObject jsonObj = JsonSerializer.Deserialize<JsonObject>(respStr);
                        if (jsonObj != null)
                        {
                            bool ok = jsonObj.Get<bool>("success");
                            if (ok)
                            {
                                ServicesContainer._licenseCode = jsonObj.Get<string>("data");
                                if (string.IsNullOrEmpty(ServicesContainer._licenseCode))
                                {
                                    RegistMessage = "未授权，请联系客服";
                                }
                            }
                            else
                            {
                                RegistMessage = jsonObj.Get<string>("msg");
                                if (string.IsNullOrEmpty(RegistMessage)) RegistMessage = "未授权，请联系客服";
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                RegistMessage = "[" + err.ToString() + "]";
            }
            finally
            {
                // Runs whenever a code is held, including one stored by an earlier call, so each
                // call URL-unescapes and re-applies the current code through DeCode.
                if (!string.IsNullOrEmpty(_licenseCode))
                {

                    ServicesContainer.DeCode(projectId, key, Uri.UnescapeDataString(_licenseCode));

                }
            }
            return success;
        }

        internal static bool IsUrl(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;
            // The prefix check is case-insensitive.
            return str.ToLower().StartsWith("http://") || str.ToLower().StartsWith("https://");
        }

        private static void _timer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            // Fire-and-forget: the result is ignored, and errors only show up in RegistMessage.
            Task.Run(async () =>
            {
                await DoRegistRemote(_projectId, _key, _registUrl, _applicationEntryId);
            });
        }

        /// <summary>
        /// Has the same project-id guards as RegistRemote; the whole file is read as text,
        /// URL-unescaped and decoded, and the expiry date text is returned.
        /// </summary>
        internal static string RegistFile(string projectId, string key, string file, ApplicationType type = ApplicationType.ConsoleApplication)
        {
            if (!string.IsNullOrEmpty(_projectId) && _projectId != projectId)
            {
                RegistMessage = "已注册，请勿重复注册。";
                throw new Exception(RegistMessage);
            }
            if (string.IsNullOrWhiteSpace(projectId) || string.IsNullOrEmpty(projectId) || (projectId!.Length < 30))
            {
                RegistMessage = "参数projectId值无效。";
                throw new Exception(RegistMessage);
            }
            // The project id is stored before the file is checked, so when the file does not
            // exist, a later call with another id is rejected by the guard above.
            _projectId = projectId;
            _appType = type;
            RegistMessage = "正在注册";
            string code_File = "";


            if (System.IO.File.Exists(file))
            {
                code_File = System.IO.File.ReadAllText(file);
                return DeCode(projectId, key, Uri.UnescapeDataString(code_File));
            }
            else
            {
                RegistMessage = "注册文件不存在";
                throw new System.IO.FileNotFoundException(file);
            }
        }
        /// <summary>
        /// The code goes to DeCode as given, without the URL-unescaping that the file and remote
        /// paths apply.
        /// </summary>
        internal static string RegistCode(string projectId, string key, string code, ApplicationType type = ApplicationType.ConsoleApplication)
        {
            if (!string.IsNullOrEmpty(_projectId) && _projectId != projectId)
            {
                RegistMessage = "已注册，请勿重复注册。";
                throw new Exception(RegistMessage);
            }
            if (string.IsNullOrWhiteSpace(projectId) || string.IsNullOrEmpty(projectId) || (projectId!.Length < 30))
            {
                RegistMessage = "参数projectId值无效。";
                throw new Exception(RegistMessage);
            }
            _projectId = projectId;
            _appType = type;
            RegistMessage = "正在注册";
            return DeCode(projectId, key, code);
        }

        /// <summary>
        /// Skips the project-id guards, but DeCode still updates the license state.
        /// </summary>
        internal static string RegistCheck(string projectId, string key, string code)
        {
            return DeCode(projectId, key, code);
        }

        /// <summary>
        /// Returns the expiry date as yyyy-MM-dd and stores it in _v_dateTime; only a valid code
        /// that expires no earlier than the current _v_flag moves _v_flag.
        /// </summary>
        private static string DeCode(string projectId, string key, string code)
        {
            // An empty code sets the date to today and leaves _v_flag unchanged.
            if (string.IsNullOrEmpty(code))
            {
                RegistMessage = "无效注册码(-)";
                _v_dateTime = DateTime.Now.ToString("yyyy-MM-dd");
                return _v_dateTime;//过期时间
            }
            var flag = true;
            // Splits on real line breaks and also on the literal four-character text
            // backslash-r-backslash-n; every non-empty line must pass IsBase64, or the whole code
            // is rejected with that line quoted in the message.
            foreach (var item in code.Split(new string[] { "\r\n", "\\r\\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!IsBase64(item))
                {
                    RegistMessage = "无效注册码(" + item + ")";
                    flag = false;
                    break;
                }
            }
            if (!flag)
            {
                _v_dateTime = DateTime.Now.ToString("yyyy-MM-dd");
                return _v_dateTime;//过期时间
            }

            DateTime expires = Permission.NewPermission(projectId, key, code);
            var acInfo = Permission.GetPermission();

            // A license that expires before the current _v_flag is not applied. Before any
            // registration _v_flag is initialization time + 20 minutes, so a code expiring 10
            // minutes after initialization is rejected; so is a code expiring earlier than one
            // already applied.
            if (_v_flag > expires.ToShortTimeStamp())
            {
                _v_dateTime = expires.ToString("yyyy-MM-dd");
                RegistMessage = string.Format("{0}({1})", expires.ToString("yyyy-MM-dd"), string.IsNullOrEmpty(acInfo.Message) ? "授权已过期" : acInfo.Message);
                return _v_dateTime;
            }
            _v_dateTime = expires.ToString("yyyy-MM-dd");
            _v_flag = expires.ToShortTimeStamp();
            // Pushes the new expiry into every existing mapping; mappings created later copy
            // _v_flag when they are made.
            foreach (var item in _NameMapping.Values)
            {
                item.VFlag = _v_flag;
            }
            foreach (var item in _GuidMapping.Values)
            {
                item.VFlag = _v_flag;
            }

            if (string.IsNullOrEmpty(_v_dateTime))
            {
                _v_dateTime = DateTime.Now.ToString("yyyy-MM-dd");
            }
            RegistMessage = string.Format("{0}({1})", _v_dateTime, string.IsNullOrEmpty(acInfo.Message) ? "已授权" : acInfo.Message);
            return _v_dateTime;
        }

        /// <summary>
        /// Requires a length that is a multiple of 4, no space, tab, CR or LF, and a successful
        /// decode; for example, a 3-character line fails on length alone.
        /// </summary>
        private static bool IsBase64(string base64String)
        {
            if (string.IsNullOrEmpty(base64String) ||
                base64String.Length % 4 != 0
                || base64String.Contains(" ") || base64String.Contains("\t") || base64String.Contains("\r") || base64String!.Contains("\n"))
            {
                return false;
            }

            bool result = true;
            try
            {
                Convert.FromBase64String(base64String);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        public static object EnvironmentInfo()
        {
            // Returns a seven-item tuple typed as object, so callers must cast it to read the
            // fields.
            var result = new Tuple<string, string, string, OperatingSystem, string, bool, bool>(
                Environment.Version.ToString(),
                Environment.MachineName,
                Environment.UserName,
                Environment.OSVersion,
                Environment.UserDomainName,
                Environment.Is64BitOperatingSystem,
                Environment.Is64BitProcess
                );
            return result;
        }

        /// <summary>
        /// Makes a value literal inside a LIKE filter for DataTable.Select: *, %, [ and ] are
        /// wrapped in brackets and a quote is doubled, so "a*b'c" becomes "a[*]b''c"; null or empty
        /// gives "".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            return Regex.Replace(value, @"[\[\]\*%']", match => match.Value == "'" ? "''" : "[" + match.Value + "]");
        }


        public string User { get; private set; }

        public string SessionId { get => _sessionid!; private set => _sessionid = value; }
        //会话级实体事例容器
        private Container<IService>? _sessionEntryContainer = new Container<IService>("服务(IService)实体会话级服务容器", true);

        private string? _sessionid = "";
        //会话映射
        private DataTable? _session;

        /// <summary>
        /// Resolved services keyed by type GUID string, filled by Get(Type) and emptied by Clear.
        /// </summary>
        private Container<IService> _cache = new Container<IService>("热数据缓存容器", true);


        /// <summary>
        /// This constructor leaves SessionId empty and the mapping table unset.
        /// </summary>
        public ServicesContainer()
        {

        }

        /// <summary>
        /// Used by NewSession: the id must be non-empty, and the mapping table is built here.
        /// </summary>
        private ServicesContainer(string sessionid, string user)
        {
            if (string.IsNullOrEmpty(sessionid)) throw new ArgumentNullException("sessionid", "ServicesContainer的构造方法参数");
            SessionId = sessionid;
            User = user;
            if (_session == null)
            {
                _session = new DataTable();
                _session.Columns.Add("name", typeof(string));
                _session.Columns.Add("entryId", typeof(string));
                _session.Columns.Add("serviceId", typeof(string));
                _session.Columns.Add("interface", typeof(int));
                _session.Columns.Add("proxcy", typeof(string));
                _session.Columns.Add("sessionid", typeof(string));
                _session.Columns.Add("user", typeof(string));
                _session.Columns.Add("instanceCount", typeof(int));
                _session.Columns.Add("usingTimes", typeof(int));
            }
        }

        
        /// <summary>
        /// Services that are not Session-scope are ignored. The class row gets interface 0 and each
        /// IService-derived interface gets a row with 1, all pointing to the same Token; the proxcy
        /// column stores the LifeScope name.
        /// </summary>
        public void Add(IService service)
        {
            if (service!.LifeScope != ServiceLifeScope.Session) return;
            AddServiceEntry(service!);
            foreach (Type type in service.GetType().GetInterfaces())
            {
                if (type.GetInterface(typeof(IService).FullName!, true) != null)
                {
                    // Interface rows carry the interface's name, as the global mapping does, so Exist
                    // finds a service looked up by its interface.
                    AddServiceMapping(type.FullName!, service.Token, type!.TypeGuid().ToString(), 1, service.LifeScope.ToString(), SessionId!, User!);
                }
            }
        }
        /// <summary>
        /// Removes every row of this session whose serviceid equals the type's GUID, together with
        /// the entries those rows reference; a type that does not extend IService is submitted with
        /// OperationType.Throw.
        /// </summary>
        public void Remove(Type serviceType)
        {
            if (serviceType.GetInterface(typeof(IService).FullName!, true) == null)//接口类型基于Interface.GUID=Instance.GUID
            {
                new ExceptionHook<MetaCodes>(MetaCodes.TYPE_IS_NOT_BASE_INTERFACE_ISERVICE, "serviceType").Submit(OperationType.Throw, LogSource.Operation);
            }
            lock (_session!)
            {
                string serviceId = serviceType.TypeGuid().ToString();
                DataRow[] serviceMappingArray = _session!.Select(string.Format("serviceid like '{0}' and sessionid like '{1}'", EscapeFilterValue(serviceId), EscapeFilterValue(SessionId)));
                foreach (DataRow dr in serviceMappingArray)
                {
                    if (_sessionEntryContainer!.ContainsKey(dr["entryId"].ToString()!))
                    {
                        _sessionEntryContainer!.Remove(dr["entryId"].ToString()!);
                    }
                    _session!.Rows.Remove(dr);
                }
                // Commits the row removals in the table.
                _session!.AcceptChanges();
            }
        }
        /// <summary>
        /// Removes the entries referenced by rows, then the rows and the cache; any failure is only
        /// written to the console.
        /// </summary>
        public void Clear()
        {
            try
            {
                foreach (DataRow dr in _session!.Rows)
                {
                    if (_sessionEntryContainer!.ContainsKey(dr["entryId"].ToString()!))
                    {
                        _sessionEntryContainer!.Remove(dr["entryId"].ToString()!);
                    }
                }
                _session!.Clear();
                foreach (string key in _cache.GetKeys())
                    _cache.Remove(key);
            }
            catch (Exception err)
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-清楚会话内所有服务失败：" + err.ToString());
            }
        }
        public T? Get<T>() where T : IService
        {
            return (T?)this.Get(typeof(T));
        }

        /// <summary>
        /// Resolution order is the per-type cache, then the session table, then the global GUID
        /// map. A global Session-scope entry is cloned for this SessionId and added; other scopes
        /// are returned shared. Whatever is found is cached, so later calls skip the table and its
        /// expiry check.
        /// </summary>
        public IService? Get(Type type)
        {
            if (type!.GetInterface(typeof(IService).FullName!, true) == null)//接口类型基于Interface.GUID=Instance.GUID
            {
                new ExceptionHook<MetaCodes>(MetaCodes.TYPE_IS_NOT_BASE_INTERFACE_ISERVICE, "type").Submit(OperationType.Throw, LogSource.Operation);
            }
            string serviceId = type.TypeGuid().ToString();
            if (_cache.ContainsKey(serviceId))
            {
                return _cache.Get(serviceId);
            }
            IService? service = this.Get(serviceId);
            if (service == null)
            {
                IService? globalService = ServicesContainer.GetServiceEntryByTypeGuid(serviceId);
                if (globalService != null)
                {
                    //session级全局创建副本
                    if (globalService.LifeScope == ServiceLifeScope.Session)
                    {
                        service = (IService)globalService.Clone(SessionId!);
                        Add(service);
                    }
                    else
                    {
                        service = globalService;
                    }
                }

            }
            if (service != null)
                _cache.Add(serviceId, service);
            return service;
        }

        private IService? Get(string serviceId)
        {
            if (string.IsNullOrEmpty(serviceId))
                throw new ArgumentNullException("serviceId", "ServicesContainer的Get方法参数");
            // The filter needs the serviceid, a proxcy of 'session' and the session id. LIKE in a
            // DataTable ignores case because CaseSensitive defaults to false, so the stored scope
            // name "Session" matches.
            string filter = string.Format("serviceid like '{0}' and  proxcy like 'session' and sessionid like '{1}'", EscapeFilterValue(serviceId), EscapeFilterValue(SessionId));
            var indexs = _session!.Select(filter);
            // Answers only while _v_flag is later than now, and the first matching row wins.
            if (indexs.Length != 0 && _v_flag > DateTimeExtension.ToShortTimeStamp(DateTime.Now))
            {
                if (indexs[0]["entryId"] == null)
                    throw new Exception("session table:entryId is null.");
                return this._sessionEntryContainer!.Get(indexs[0]["entryId"].ToString()!);
            }
            return null;
        }

        public bool Exist(Type type)
        {
            if (type.GetInterface(typeof(IService).FullName!, true) == null)//接口类型基于Interface.GUID=Instance.GUID
            {
                new ExceptionHook<MetaCodes>(MetaCodes.TYPE_IS_NOT_BASE_INTERFACE_ISERVICE, "type").Submit(OperationType.Throw, LogSource.Operation);
            }
            bool result = false;
            try
            {
                // Matches by type full name, so both class and interface lookups work; an empty
                // SessionId falls back to ProjectId.
                result = _session!.Select(string.Format("name like '{0}' and sessionid like '{1}' ", EscapeFilterValue(type.FullName!), EscapeFilterValue(string.IsNullOrEmpty(SessionId) ? ProjectId : SessionId))).Length != 0;
            }
            catch (Exception e)
            {
                // A failing filter is logged as S907 to a text-file log and treated as not found.
                LogService logmanu = new LogService(LogLevel.ALL, false, new FileLogProvider("", LogFileType.Txt, false));
                logmanu.BeginCapture("");
                logmanu.Error(MetaCodes.S907, e.ToString(), SessionId!);
                logmanu.CommitCapture();
                result = false;
            }
            return result;
        }

        private void AddServiceEntry(IService service)
        {
            // The lock guards the check-then-add; a duplicate Token is ignored silently, unlike
            // the global path, which reports it.
            lock (_sessionEntryContainer!)
            {
                if (!_sessionEntryContainer!.ContainsKey(service.Token))
                {
                    _sessionEntryContainer.Add(service.Token, service);
                    string name = service.GetType().FullName!;
                    string serviceId = service.GetType().TypeGuid().ToString();
                    AddServiceMapping(name, service.Token, serviceId, 0, service.LifeScope.ToString(), SessionId!, User!);
                }
            }
        }
        private void AddServiceMapping(string name, string entryId, string serviceId, int isInterface, string proxcy, string sessionid, string user)
        {
            lock (_session!)
            {
                if (string.IsNullOrEmpty(sessionid))
                    throw new ArgumentNullException("sessionid", "ServicesContainer的AddServiceMapping方法参数");
                if (string.IsNullOrEmpty(entryId))
                    throw new ArgumentNullException("entryId", "ServicesContainer的AddServiceMapping方法参数");
                //保持唯一性
                DataRow[] dataRows = _session!.Select(string.Format("name like '{0}' and sessionid like '{1}'", EscapeFilterValue(name), EscapeFilterValue(sessionid)));
                foreach (DataRow dr in dataRows)
                    dr.Delete();
                _session!.AcceptChanges();
                _session!.Rows.Add(name, entryId, serviceId, isInterface, proxcy, sessionid, user);
            }
        }

        /// <summary>
        /// dispose unmange resource ,release
        /// </summary>
        public void Dispose()
        {
            // Only the entry container is released; the table and cache are emptied by Clear.
            _sessionEntryContainer!.Dispose();
        }

        /// <summary>
        /// 实现接口IServicesProvider
        /// </summary>
        object IServiceProvider.GetService(Type service)
        {
            // Uses the same session-id fallback as the static overloads and may return null
            // despite the non-nullable signature.
            string sessionId = ServicesContainer.GetSessionId();
            if (string.IsNullOrEmpty(sessionId))
                sessionId = ProjectId;
            return GetService(service, sessionId)!;
        }
    }
}
