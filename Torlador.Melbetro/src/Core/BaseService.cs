/*
 * Base class for services. It gives each instance a token, a user and a session id, and it lazily
 * resolves a log service from ServicesContainer by that session id. It also offers protected
 * helpers for scoped data, logging, HTTP calls, stream and file conversion, reflection and shell
 * execution. Scoped data goes either to one static Hashtable shared by every subclass or to named
 * thread data slots, chosen by LifeScope unless a scope is passed. Every Log* call ends in a
 * level-specific overload that wraps one entry in BeginCapture and CommitCapture on Logger, and
 * Dispose commits once more. Most HTTP helpers narrow to HttpRequestAsync and then HttpHelper, and
 * Clone copies the instance shallowly under a new token and session id.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Torlador.Melbetro.Core
{
    using Exception = System.Exception;
    /// <summary>
    /// 服务基类
    /// </summary>
    public abstract class BaseService : IService, IDisposable
    {
        /// <summary>
        /// 单例模式对象列表
        /// </summary>
        private static Hashtable _singtonContext;

        /// <summary>
        /// 日志服务
        /// </summary>
        private ILogService? _logger;

        /// <summary>
        /// 会话对象列表
        /// </summary>
        private Hashtable _sessionContext = new Hashtable();

        /// <summary>
        /// 令牌
        /// </summary>
        private string _token = Guid.NewGuid().ToString();

        /// <summary>
        /// Backs User; the constructor sets it to the name of the assembly that holds BaseService,
        /// or leaves it empty if that lookup throws.
        /// </summary>
        private string user = "";

        /// <summary>
        /// 服务生命周期范围
        /// </summary>
        public abstract ServiceLifeScope LifeScope { get; }

        /// <summary>
        /// 优先级->排序后，会优先调用Priority大的执行
        /// </summary>
        public int Priority { set; get; } = 10;

        /// <summary>
        /// Backs SessionId; while it is empty the getter falls back to ServicesContainer.ProjectId.
        /// </summary>
        private string _sessionId = "";

        /// <summary>
        /// Runs once per AppDomain before the class is first used, so the Sington table exists
        /// before any instance reads or writes it; it also hooks AssemblyResolve for the whole
        /// domain.
        /// </summary>
        static BaseService()
        {
            _singtonContext = new Hashtable();
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private static Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs args)
        {
            return null;
        }

        /// <summary>
        /// 创建日志
        /// </summary>
        /// <param name="isDebug"></param>
        protected BaseService(bool isDebug) : this(null, isDebug)
        {

        }

        /// <summary>
        /// 记录重复日志列表
        /// </summary>
        private ConcurrentDictionary<string, string> dictionary = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 创建日志
        /// </summary>
        /// <param name="isDebug"></param>
        protected BaseService(ILogService? logService, bool isDebug)
        {
            // A null logService is allowed; the Logger getter then resolves one from the container
            // on first use.
            _logger = logService;
            IsDebug = isDebug;
            IsProxcyError = false;
            try
            {
                // GetExecutingAssembly returns the assembly containing this code, so every
                // subclass gets the same User value wherever it is defined; a failure leaves User
                // empty.
                User = Assembly.GetExecutingAssembly().GetName().Name!;
            }
            catch
            {
            }
            // Starting SessionId at the project id means logger and service lookups use the
            // project-wide session until Clone assigns a specific one.
            SessionId = ServicesContainer.ProjectId;
        }

        /// <summary>
        /// 是否执行代理调用异常
        /// </summary>
        public bool IsProxcyError { set; get; }

        /// <summary>
        /// 监控信息
        /// </summary>
        /// <returns></returns>
        public abstract IMonitorInfo GetMonitorInfo();

        /// <summary>
        /// 令牌
        /// </summary>
        public virtual string Token { get => _token; protected set => _token = value; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectId { get => ServicesContainer.ProjectId; }

        /// <summary>
        /// 当前执行用户
        /// </summary>
        public string User { set => user = value; get => user; }

        /// <summary>
        /// 会话ID
        /// </summary>
        public string SessionId
        {
            protected set => _sessionId = value;

            get
            {
                // Empty covers both the initial value and a later protected set to empty, so
                // callers see ProjectId instead of an empty id.
                if (!string.IsNullOrEmpty(_sessionId))
                {
                    return _sessionId;
                }
                return ServicesContainer.ProjectId;
            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        protected ILogService? Logger
        {
            get
            {
                // Resolution is lazy and cached: once a logger is found it is reused, while a null
                // from the container leaves _logger null so the next access tries again.
                if (_logger == null)
                {
                    // Log services and log service providers never get a logger from the
                    // container, so unless one was passed to the constructor Logger stays null for
                    // them and every Log* helper returns early.
                    if (this is ILogServiceProvider)
                    {
                        return _logger;
                    }
                    else if (this is ILogService)
                    {
                        return _logger;
                    }
                    // The lookup uses SessionId, so a clone that has not yet resolved a logger
                    // gets the one the container gives for its own session.
                    _logger = ServicesContainer.GetService<ILogService>(null, SessionId);
                }
                return _logger;
            }

            private set => _logger = value;
        }

        /// <summary>
        /// 是否Debug模式
        /// </summary>
        public bool IsDebug { get; protected set; }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        protected void SetData(string key, object? data)
        {
            // Uses the service's own LifeScope, so a Sington service shares data with every other
            // instance, while Session and Thread services store it per thread.
            SetData(key, data, LifeScope);
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="proxcy"></param>
        protected void SetData(string key, object? data, ServiceLifeScope proxcy)
        {
            // Keys are lowered with the current culture and trimmed, so " Foo" and "foo " name the
            // same entry; the later per-case ToLower().Trim() calls change nothing further.
            var keyLower = key.ToLower().Trim();
            switch (proxcy)
            {
                case ServiceLifeScope.Sington:
                    // Sington data lives in one static table shared by every instance and
                    // subclass; setting a lowered, trimmed key that is already present replaces
                    // its value.
                    _singtonContext[keyLower] = data;
                    break;

                // Session scope is stored exactly like Thread scope, in a named data slot on the
                // current thread, so a value set on one thread is not seen on another, including
                // after an await resumes on a different thread.
                case ServiceLifeScope.Session:
                    Thread.SetData(Thread.GetNamedDataSlot(keyLower.ToLower().Trim()), data);
                    break;

                case ServiceLifeScope.Thread:
                    Thread.SetData(Thread.GetNamedDataSlot(keyLower.ToLower().Trim()), data);
                    break;

                // Any other scope stores nothing, and GetData with that scope returns null.
                default:
                    //AppDomain不包容
                    break;
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected object? GetData(string key)
        {
            // Reads from the scope this service declares; data written under another scope through
            // the three-argument overload must be read with that same scope.
            return GetData(key, LifeScope);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="proxcy"></param>
        /// <returns></returns>
        protected object? GetData(string key, ServiceLifeScope proxcy)
        {
            object? data = null;
            var keyLower = key.ToLower().Trim();
            switch (proxcy)
            {
                // The Hashtable indexer yields null for a missing key, so an absent key and a
                // stored null look the same.
                case ServiceLifeScope.Sington:
                    data = _singtonContext[key.ToLower().Trim()];
                    break;

                case ServiceLifeScope.Session:
                    // GetNamedDataSlot allocates a slot for an unknown name, so reading a key that
                    // was never set returns null on this thread.
                    data = Thread.GetData(Thread.GetNamedDataSlot(keyLower.ToLower().Trim()));
                    break;

                case ServiceLifeScope.Thread:
                    data = Thread.GetData(Thread.GetNamedDataSlot(keyLower.ToLower().Trim()));
                    break;

                default:
                    //AppDomain不包容
                    break;
            }
            return data;
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        /// <param name="key"></param>
        protected void ClearData(string key)
        {
            ClearData(key, LifeScope);
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="proxcy"></param>
        protected void ClearData(string key, ServiceLifeScope proxcy)
        {
            var keyLower = key.ToLower().Trim();
            switch (proxcy)
            {
                case ServiceLifeScope.Sington:
                    // Removing an absent key does nothing in a Hashtable.
                    _singtonContext.Remove(keyLower);
                    break;

                case ServiceLifeScope.Session:

                    // The value is nulled on this thread before the name is freed; freeing drops
                    // the name mapping for all threads, so a later Get or Set with this key gets a
                    // new slot, and values other threads stored under it can no longer be reached
                    // by name.
                    Thread.SetData(Thread.GetNamedDataSlot(keyLower.ToLower().Trim()), null);
                    Thread.FreeNamedDataSlot(keyLower.ToLower().Trim());
                    break;

                case ServiceLifeScope.Thread:
                    // Same two steps as Session scope.
                    Thread.SetData(Thread.GetNamedDataSlot(keyLower.ToLower().Trim()), null);
                    Thread.FreeNamedDataSlot(keyLower.ToLower().Trim());
                    break;

                default:
                    //AppDomain不包容
                    break;
            }
        }

        /// <summary>
        /// 反射调用方法
        /// </summary>
        /// <param name="methodName">方法名</param>
        /// <param name="args">参数-务必注意参数的类型和顺序必须完全吻合</param>
        /// <returns></returns>
        public object? Invoke(string methodName, params object[] args)
        {
            object? result = null;
            // The signature is built from each argument's runtime type; a null argument has no
            // type, so it is looked up as string, e.g. Invoke("Run", 5, null) searches for
            // Run(int, string).
            var typess = new List<Type>();
            foreach (var s in args)
            {
                if (s == null)
                {
                    typess.Add(typeof(string));
                }
                else
                {
                    typess.Add(s.GetType());
                }
            }

            // With no arguments, Type.EmptyTypes selects the parameterless overload; the search
            // runs on this.GetType(), so public methods of the concrete subclass are found.
            var method = this.GetType().GetMethod(methodName, typess.Count == 0 ? Type.EmptyTypes : typess.ToArray());
            if (method != null)
            {
                result = method.Invoke(this, args);
            }
            else
            {
                // A failed lookup throws rather than returning null, so a null result only comes
                // from a method that returned null or is void.
                throw new Exception("未找到匹配的方法，请检查方法名和参数类型以及顺序是否正确。");
            }

            return result;
        }

        #region 日志

        /// <summary>
        /// 记录诊断日志
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="args"></param>
        protected virtual void LogDebug<T>(T? code, params string[] args) where T : Enum
        {
            // Defaults the source to LogSource.Operation, as do the other short Log* overloads.
            LogDebug(code, LogSource.Operation, args);
        }

        /// <summary>
        /// 记录诊断日志
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="source"></param>
        /// <param name="args"></param>
        protected virtual void LogDebug<T>(T? code, LogSource source, params string[] args) where T : Enum
        {
            //ILogService无需捕获自身的日志
            if (this is ILogService)
            {
                return;
            }
            // Without a logger the entry is dropped silently.
            if (Logger == null)
            {
                return;
            }
            // Each entry gets its own capture, begun with an empty name and committed at once, and
            // is stamped with DateTime.Now through ToLongTimeStamp.
            Logger.BeginCapture("");
            Logger.Debug(code, args, DateTime.Now.ToLongTimeStamp(), source);
            Logger.CommitCapture();
        }

        /// <summary>
        /// 记录一般信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="args"></param>
        protected virtual void LogInfo<T>(T? code, params string[] args) where T : Enum
        {
            LogInfo(code, LogSource.Operation, args);
        }

        /// <summary>
        /// 记录一般信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="source"></param>
        /// <param name="args"></param>
        protected virtual void LogInfo<T>(T? code, LogSource source, params string[] args) where T : Enum
        {
            // Same self-skip as LogDebug, so a log service never writes its own entries through
            // these helpers.
            if (this is ILogService)
            {
                return;
            }
            if (Logger == null)
            {
                return;
            }
            // Same capture bracketing as LogDebug, at Info level.
            Logger.BeginCapture("");
            Logger.Info(code, args, DateTime.Now.ToLongTimeStamp(), source);
            Logger.CommitCapture();
        }

        /// <summary>
        /// 记录预警
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="args"></param>
        protected virtual void LogWarn<T>(T? code, params string[] args) where T : Enum
        {
            LogWarn(code, LogSource.Operation, args);
        }

        /// <summary>
        /// 按策略记录预警
        /// <para>如果Key对应的时间段已经记过日志则不再记录</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="code"></param>
        /// <param name="args"></param>
        protected virtual void LogWarn<T>(string key, LogPolicy policy, T? code, params string[] args) where T : Enum
        {
            // This is checked before the dictionary is touched, so without a logger no period is
            // recorded, and the first call after a logger appears still writes.
            if (Logger == null)
            {
                return;
            }
            // nowKey names the current period as text; it changes when the day, hour or minute
            // rolls over, which is how the policy tells that a new period has begun.
            var nowKey = "";
            // A policy value not listed leaves nowKey empty and skips the de-duplication, so the
            // warning is always written.
            switch (policy)
            {
                case LogPolicy.EveryDay:
                    nowKey = DateTime.Now.ToString("yyyy-MM-dd");
                    break;
                case LogPolicy.EveryHour:
                    nowKey = DateTime.Now.ToString("yyyy-MM-dd HH");
                    break;
                case LogPolicy.EveryMinute:
                    nowKey = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    break;
            }

            // After this block the warning is written through LogWarn(code, args), so its source
            // is always LogSource.Operation and the ILogService self-skip still applies.
            if (!string.IsNullOrEmpty(nowKey))
            {
                // 从字典中获取键值对
                string targetDate = "";
                // For key "db" under EveryHour, the first call in an hour stores that hour's
                // "yyyy-MM-dd HH" text and writes. Later calls in the same hour match it and
                // return, and the first call in the next hour overwrites the text and writes
                // again.
                if (dictionary.ContainsKey(key))
                {
                    // 获取日期值
                    if (dictionary.TryGetValue(key, out targetDate) && targetDate == nowKey)
                    {
                        return;
                    }
                    else
                    {
                        dictionary[key] = nowKey;
                    }
                }
                else
                {
                    // Entries are never removed, so the dictionary holds one entry per distinct
                    // key ever used.
                    dictionary.TryAdd(key, nowKey);
                }
            }
            //写入
            LogWarn(code, args);
        }

        /// <summary>
        /// 记录预警
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="source"></param>
        /// <param name="args"></param>
        protected virtual void LogWarn<T>(T? code, LogSource source, params string[] args) where T : Enum
        {
            // Same self-skip and capture bracketing as LogDebug, at Warn level.
            if (this is ILogService)
            {
                return;
            }
            if (Logger == null)
            {
                return;
            }
            Logger.BeginCapture("");
            Logger.Warn(code, args, DateTime.Now.ToLongTimeStamp(), source);
            Logger.CommitCapture();
        }

        /// <summary>
        /// 记录重要错误
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="args"></param>
        protected virtual void LogError<T>(T? code, params string[] args) where T : Enum
        {
            // Defaults the source to LogSource.Operation.
            LogError(code, LogSource.Operation, args);
        }

        /// <summary>
        /// 记录重要错误
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="source"></param>
        /// <param name="args"></param>
        protected virtual void LogError<T>(T? code, LogSource source, params string[] args) where T : Enum
        {
            // Same self-skip and capture bracketing as LogDebug, at Error level.
            if (this is ILogService)
            {
                return;
            }
            if (Logger == null)
            {
                return;
            }
            Logger.BeginCapture("");
            Logger.Error(code, args, DateTime.Now.ToLongTimeStamp(), source);
            Logger.CommitCapture();
        }

        #endregion 日志

        #region HTTP请求(异步)

        /// <summary>
        /// 设置HTTP内容请求
        /// </summary>
        /// <param name="str"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        protected string UrlEncode(string str, Encoding? encoding = null)
        {
            // Passes straight to HttpHelper; a null encoding is handed on unchanged.
            return HttpHelper.UrlEncode(str, encoding);
        }

        /// <summary>
        /// 获取HTTP请求数据（x-www-form-urlencoded）
        /// </summary>
        /// <param name="data"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        protected string GetHttpPostString(KeyValuePair<string, object>[] data, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, bool toUnioncode = true)
        {
            // Serializes the pairs into a request body for the given content type; toUnioncode is
            // passed through to HttpHelper as it is.
            return HttpHelper.GetHttpPostString(data, contentType, encoding, toUnioncode);
        }

        /// <summary>
        /// 发起HTTP的POST请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="encoding"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpPostAsync(string url, KeyValuePair<string, object>[] data, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // The pairs are serialized first, then sent as the POST body through the string
            // overload of HttpRequestAsync, which turns a null encoding into UTF-8.
            var postData = GetHttpPostString(data, contentType, encoding);

            return await HttpRequestAsync(url, "POST", postData, timeout, contentType, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP的POST请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpPostAsync(string url, KeyValuePair<string, object>[] data, int timeout, params KeyValuePair<string, string>[] headers)
        {
            // Fixes the content type to form-urlencoded and leaves encoding null, so the body ends
            // up encoded as UTF-8 further down.
            return await HttpPostAsync(url, data, timeout, "application/x-www-form-urlencoded", null, headers);
        }

        /// <summary>
        /// 发起Http form-data
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="encoding"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpPostFormDataAsync(string url, KeyValuePair<string, object>[] data, int timeout = 60, Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // Goes straight to HttpHelper without GetHttpPostString, so the form-data body is
            // built there.
            return await HttpHelper.HttpPostFormDataAsync(url, data, timeout, encoding, headers);
        }

        /// <summary>
        /// 发起Http form-data
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileKey"></param>
        /// <param name="fileName"></param>
        /// <param name="fileContent"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpPostFileAsync(string url, string fileKey, string fileName, Stream fileContent, KeyValuePair<string, object>[] data, int timeout = 60, Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // The file stream and the extra fields are handed to HttpHelper unchanged.
            return await HttpHelper.HttpPostFileAsync(url, fileKey, fileName, fileContent, data, timeout, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP的POST请求，可发起XML请求和JSON请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="contentType"></param>
        /// <param name="encoding"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpPostAsync(string url, string data, X509Certificate? certificate, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // Only this overload accepts a client certificate; the body string goes to HttpHelper
            // without passing through HttpRequestAsync.
            return await HttpHelper.HttpPostAsync(url, data, certificate, timeout, contentType, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP的POST请求，可发起XML请求和JSON请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="contentType"></param>
        /// <param name="encoding"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpPostAsync(string url, string data, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // Same as the certificate overload, with no certificate.
            return await HttpPostAsync(url, data, null, timeout, contentType, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP的GET请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpGetAsync(string url, int timeout = 60, Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // Sends an empty body and a null content type; the null-forgiving operator only
            // silences the nullable warning, and HttpHelper still receives null.
            return await HttpRequestAsync(url, "GET", "", timeout, null!, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <param name="contentType">application/x-www-form-urlencoded</param>
        /// <param name="encoding"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpRequestAsync(string url, string method = "GET", string data = "", int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // UTF-8 is the default when no encoding is given, and the same encoding object is
            // passed on with the stream.
            encoding = encoding ?? Encoding.UTF8;
            // 要模拟提交数据首先需要将数据转换为byte[]
            var d = encoding.GetBytes((data ?? "").ToString());

            // A null data string becomes an empty body; the bytes are wrapped in a MemoryStream at
            // position 0 and sent through the stream overload.
            return await HttpRequestAsync(url, method, new MemoryStream(d), timeout, contentType, encoding, headers);
        }

        /// <summary>
        /// 发起HTTP请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="postStream"></param>
        /// <param name="timeout"></param>
        /// <param name="contentType"></param>
        /// <param name="encoding"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<HttpRequestResult> HttpRequestAsync(string url, string method, Stream? postStream, int timeout = 60, string contentType = "application/x-www-form-urlencoded", Encoding? encoding = null, params KeyValuePair<string, string>[] headers)
        {
            // Every string and key-value overload of HttpRequestAsync ends here; a null postStream
            // is passed on to HttpHelper.
            return await HttpHelper.HttpRequestAsync(url, method, postStream, timeout, contentType, encoding, headers);
        }

        /// <summary>
        /// 发起ＨＴＴＰ的ＧＥＴ请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="postStream"></param>
        /// <param name="timeout"></param>
        /// <param name="contentType"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        protected async Task<byte[]> HttpRequestByteAsync(string url, string method = "GET", Stream? postStream = null, int timeout = 60, string contentType = "application/x-www-form-urlencoded", params KeyValuePair<string, string>[] headers)
        {
            // Returns the raw response bytes from HttpHelper; this path takes no encoding.
            return await HttpHelper.HttpRequestByteAsync(url, method, postStream, timeout, contentType, headers);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="savePath"></param>
        protected async Task DownloadFileAsync(string url, string savePath)
        {
            using HttpClient client = new HttpClient();
            using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            using Stream stream = await response.Content.ReadAsStreamAsync();
            using FileStream fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

            // Each call creates and disposes its own HttpClient. With ResponseHeadersRead the body
            // is streamed into the newly created or overwritten file in 8 KB chunks rather than
            // held in memory.
            byte[] buffer = new byte[8192];
            long totalBytesRead = 0;
            long totalBytes = response.Content.Headers.ContentLength ?? -1;

            int bytesRead;
            // ReadAsync returns 0 only at the end of the body; a partial read writes just
            // bytesRead bytes.
            while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead));
                totalBytesRead += bytesRead;
            }
        }

        /// <summary>
        /// 下载文件流
        /// </summary>
        /// <param name="url"></param>
        protected async Task<Stream> DownloadFileAsync(string url)
        {
            using HttpClient client = new HttpClient();
            using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            using Stream stream = await response.Content.ReadAsStreamAsync();
            // The body is copied into memory so the response and the network stream can be
            // disposed when the method returns; the caller owns the returned MemoryStream and must
            // dispose it.
            var fileStream = new MemoryStream();

            byte[] buffer = new byte[8192];
            long totalBytes = response.Content.Headers.ContentLength ?? -1;

            int bytesRead;
            while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead));
            }

            // Rewound so the caller reads from the first byte.
            fileStream.Position = 0;
            return fileStream;
        }

        #endregion HTTP请求(异步)

        /// <summary>
        /// Stream 转 Byte
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public byte[] StreamToBytes(Stream stream)
        {
            // Sizes the buffer from Length and reads from the current position, so the stream must
            // be seekable; the Seek afterwards leaves it rewound for the next reader.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }

        /// <summary>
        /// byte 转 stream
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public Stream BytesToStream(byte[] bytes)
        {
            return new MemoryStream(bytes);
        }

        /// <summary>
        /// Stream 写入文件
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        public void StreamToFile(Stream stream, string fileName)
        {
            // Same read-and-rewind as StreamToBytes; FileMode.Create replaces any existing file at
            // fileName.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, SeekOrigin.Begin);

            // 把 byte[] 写入文件
            FileStream fs = new FileStream(fileName, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(bytes);
            // Closing the writer flushes the bytes before the file stream is closed.
            bw.Close();
            fs.Close();
        }

        /// <summary>
        /// 文件转流
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Stream FileToStream(string fileName)
        {
            // FileShare.Read lets other readers open the file meanwhile; the whole file is loaded
            // and closed, so the returned MemoryStream does not keep it open.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();

            return new MemoryStream(bytes);
        }

        /// <summary>
        /// 流转base64
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public string StreamToBase64(Stream stream)
        {
            // Goes through StreamToBytes, so it has the same seek requirement and leaves the
            // stream at position 0.
            return Convert.ToBase64String(StreamToBytes(stream));
        }

        /// <summary>
        /// base64转文件
        /// </summary>
        /// <param name="base64String"></param>
        /// <param name="filePath"></param>
        public void Base64ToFile(string base64String, string filePath)
        {
            // Invalid base64 or a file error is logged as MethodExecutedError with the method name
            // and exception text instead of being thrown, so the caller cannot tell from the call
            // whether the file was written.
            try
            {
                //将字符串转成字节，转成内存流
                MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64String.Replace(' ', '+')));
                //用FileStream写入
                FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);

                // Spaces were turned back into '+' before decoding, since form-url decoding turns
                // '+' into a space; the decoded bytes are then written in one call.
                var buffer = memoryStream.ToArray();
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Close();
            }
            catch (Exception ex)
            {
                LogError(MetaCodes.MethodExecutedError, "Base64ToFile", ex.ToString());
            }
        }

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        protected T CloneObject<T>(object source, T target)
        {
            // A null source or target returns target unchanged.
            if (source == null || target == null)
            {
                return target;
            }
            // Copies public properties matched by name from source to target; the types need not
            // match, since each value is converted with ConvertTo to the target property's type.
            var os = source.GetType().GetProperties();
            var ts = target.GetType();
            foreach (var o in os)
            {
                try
                {
                    PropertyInfo? t = ts.GetProperty(o.Name);
                    // Target properties that are missing or read-only are skipped.
                    if (t is null || (!t.CanWrite))
                    {
                        continue;
                    }
                    var value = o.GetValue(source, null);
                    // Null source values are skipped, so they never overwrite a target value with
                    // null.
                    if (value == null)
                    {
                        continue;
                    }
                    t.SetValue(target, value.ConvertTo(t.PropertyType), null);
                }
                catch (Exception ex)
                {
                    // A failure on one property is logged with its name, and the copy goes on with
                    // the rest.
                    LogError(MetaCodes.CloneObjectError, o.Name, ex.ToString());
                }
            }
            return target;
        }

        /// <summary>
        /// 克隆流
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public Stream CloneStream(Stream source)
        {
            // Returns a new MemoryStream at position 0; the source must be seekable.
            MemoryStream memoryStream = new MemoryStream();

            int bufferSize = 1024; // 每次复制的字节数
            int bytesRead = 0; // 每次实际读取的字节数
            // The whole source is always copied, whatever its current position, and it is left at
            // its end afterwards.
            source.Position = 0;
            //如果源流的长度大于1KB
            if (bufferSize < source.Length)
            {
                byte[] buffer = new byte[bufferSize]; // 创建缓冲区
                long remainingBytes = 0; // 已复制的字节数

                // For a 2500-byte source the loop copies 1024 bytes twice. After that 2048 bytes
                // are copied, which exceeds 2500 - 1024 = 1476 and ends the loop, and the tail
                // then copies the remaining 452.
                while (remainingBytes <= source.Length - bufferSize)
                {
                    bytesRead = source.Read(buffer, 0, bufferSize); // 从源流中读取数据
                    source.Flush();
                    memoryStream.Write(buffer, 0, bytesRead); // 将数据写入目标流
                    memoryStream.Flush();
                    // Keeps the target's position in step with the source's, so each chunk is
                    // written after the previous one.
                    memoryStream.Position = source.Position;
                    remainingBytes += bytesRead; // 更新已复制的字节数
                }

                // 复制最后剩余的字节
                int remainingBytesCount = (int)(source.Length - remainingBytes);
                // When the length is an exact multiple of 1024, this reads zero bytes and writes
                // nothing.
                bytesRead = source.Read(buffer, 0, remainingBytesCount);
                source.Flush();
                memoryStream.Write(buffer, 0, bytesRead);
                memoryStream.Flush();
            }
            else
            {
                // Sources of 1024 bytes or fewer, empty ones included, are copied with a single
                // read.
                byte[] buffer = new byte[source.Length];
                source.Read(buffer, 0, buffer.Length);
                source.Flush();
                memoryStream.Write(buffer, 0, buffer.Length);
                memoryStream.Flush();
            }
            // 将流的读写位置重置为起点
            memoryStream.Position = 0;

            return memoryStream;
        }

        #region 获取上下文信息

        /// <summary>
        /// 获取内网IP
        /// </summary>
        /// <returns></returns>
        protected string GetInternalIp(bool containsIpV6 = false)
        {
            // Takes the first address SysMonitor reports; an empty list makes the index throw.
            return SysMonitor.GetInternalIp(containsIpV6)[0];
        }

        // the older forms the DB job scheduler (015's, built in 001) calls: the host's IP, a text logged as it is, an error
        // by its code, a GET waited for
        protected string GetInternalIP() => GetInternalIp();
        /// <summary>
        /// Logs msg under the private ServiceLogCode.Message, whose Text attribute is "{0}", with
        /// the message as the only argument.
        /// </summary>
        protected void Info(string msg) => LogInfo(ServiceLogCode.Message, msg);
        /// <summary>
        /// Keeps the default LogSource.Operation.
        /// </summary>
        protected void Error<T>(T code, params string[] args) where T : Enum => LogError(code, args);
        /// <summary>
        /// Blocks the calling thread until the GET completes; a failure surfaces wrapped in an
        /// AggregateException.
        /// </summary>
        protected HttpRequestResult HttpGet(string url) => HttpGetAsync(url).Result;
        /// <summary>
        /// Gives Info a code for free text.
        /// </summary>
        private enum ServiceLogCode { [Attributes.Text("{0}")] Message = 0 }

        #endregion 获取上下文信息

        /// <summary>
        /// 克隆
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public virtual object Clone(string sessionId)
        {
            // The clone's container lookups use this id, and an empty one would silently fall back
            // to ProjectId, so it is required.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }
            // MemberwiseClone is shallow: the clone shares the logger already resolved, the
            // warning de-duplication dictionary and the other reference fields, while value fields
            // such as IsDebug and Priority are copied.
            var obj = (BaseService)this.MemberwiseClone();
            // A fresh token and the given session set the clone apart from the original.
            obj.Token = Guid.NewGuid().ToString();
            obj.SessionId = sessionId;
            return obj;
        }

        /// <summary>
        /// 执行Shell命令
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public ActionExecuteResult<string> ExcuteShellCommand(string command)
        {
            // The command is piped into bash, so Windows is refused; there this throws instead of
            // returning a failed result.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                throw new Exception("不支持的操作系统类型:" + Environment.OSVersion.ToString());
            }
            string @string = "";
            bool success = true;
            string message = "";
            try
            {
                System.Diagnostics.Process process = new()
                {
                    StartInfo =
                     {
                         FileName = "bash",
                         UseShellExecute = false,
                         RedirectStandardInput = true,
                         RedirectStandardOutput = true,
                         RedirectStandardError = false,
                         CreateNoWindow = true,
                     },
                };
                // bash reads the command from standard input, and closing stdin next lets it exit
                // after running it.
                process.Start();
                //输入命令行内容
                process.StandardInput.WriteLine(command);
                process.StandardInput.Close();
                //获取输出信息
                @string = process.StandardOutput.ReadToEnd();
                // Output is read to the end before waiting, which keeps the child from blocking on
                // a full output pipe; standard error is not redirected, so error text is not in
                // Data.
                process.WaitForExit();
                process.Close();
            }
            catch (Exception ex)
            {
                // A failure returns Success false, with the exception message as Message and the
                // full exception text as Data, instead of throwing.
                success = false;
                message = ex.Message;
                @string = ex.ToString();
            }
            // The initializer overrides the constructor's values, so Success reflects the outcome
            // of the try block.
            return new ActionExecuteResult<string>(true, "")
            {
                Data = @string,
                Message = message,
                Success = success,
            };
        }

        /// <summary>
        /// 获取方法堆栈
        /// </summary>
        /// <param name="deep"></param>
        /// <returns></returns>
        public string[] GetMethodStackTrace(int deep = 5)
        {
            var result = new List<string>();
            // Frame 0 is this method itself, so the list starts with GetMethodStackTrace and then
            // its callers.
            var trace = new System.Diagnostics.StackTrace().GetFrames();
            foreach (var t in trace)
            {
                result.Add($"{result.Count}-{t.GetMethod()!.Name} in file  {t.GetFileName()}:line {t.GetFileLineNumber()}");
                // Stops after deep entries; a deep of zero or less never equals Count, so every
                // frame is listed.
                if (result.Count == deep)
                {
                    break;
                }
            }
            return result.ToArray();
        }

        #region 消息

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        protected async Task PublishMessageAsync(IPublishMessage message)
        {
            // The publisher is resolved for this SessionId on each call; if none is found, the
            // null-forgiving access throws.
            await this.GetService<IPublisherService>()!.SubmitPublishMessageRequest(message);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        protected async Task SendMessageAsync(IPublishMessage message)
        {
            // Same per-call publisher lookup as PublishMessageAsync.
            await this.GetService<IPublisherService>()!.SendMessageAsync(message);
        }

        #endregion 消息

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public IService? GetService(Type serviceType, IService? defaultValue = null)
        {
            // The container is queried with this instance's SessionId; a null result is replaced
            // by defaultValue.
            var s = ServicesContainer.GetService(serviceType, SessionId);
            if (s != null)
            {
                return s;
            }
            return defaultValue;
        }

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T? GetService<T>(T? defaultValue = default) where T : IService
        {
            // Unlike the Type overload, defaultValue is handed to the container rather than
            // applied here.
            return ServicesContainer.GetService<T>(defaultValue, SessionId);
        }

        #region IDisposable接口实现

        #region 释放托管、非托管资源

        /// <summary>
        /// 释放资源
        /// </summary>
        public virtual void Dispose()
        {
            // Commits any pending capture; reading Logger here may itself resolve a logger from
            // the container first.
            if (Logger != null)
            {
                Logger.CommitCapture();
            }
        }

        #endregion 释放托管、非托管资源

        #endregion IDisposable接口实现
    }
}
