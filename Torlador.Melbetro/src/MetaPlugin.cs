/*
 * Wraps an assembly as a plugin: the constructor copies assembly-level attributes into descriptive
 * properties, and InitialAsync walks the assembly's types once. Each type reaches the caller's
 * callback first. Non-generic, namespaced types outside IgnoreNamespaces are then either
 * registered as enums with EnumsContainer or handed to the subclass's InitialTypeAync. The other
 * methods forward to services resolved from ServicesContainer.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Workflow;
using System.Runtime.CompilerServices;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro
{
    /// <summary>
    /// Receives one text built by InitialAsync: the assembly name plus the full exception text.
    /// </summary>
    public delegate void MetaPluginInitialErrorHander(string msg);

    /// <summary>
    /// 元插件
    /// </summary>
    public abstract class MetaPlugin
    {
        /// <summary>
        /// NonSerialized keeps serializers that honor the attribute from writing the Assembly
        /// reference; the properties copied from it are unaffected.
        /// </summary>
        [NonSerialized]
        private Assembly _assembly;

        #region 属性
        public string AssemblyName { get; private set; }
        /// <summary>
        /// 插件名称
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 插件唯一编码
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// 程序集分类或功能分类
        /// 内置程序集如：Core、Melbetro.Service等归为FrameWork
        /// </summary>
        public string Category { get; private set; }

        public string Description { get; private set; }
        /// <summary>
        /// 是否属于微分布式框架的程序集
        /// </summary>
        public bool IsFramework { get; private set; }
        /// <summary>
        /// 程序集图标
        /// </summary>
        public string Logo { get; private set; }
        /// <summary>
        /// 开发人员或开发公司
        /// </summary>
        public string Developer { get; private set; }
        /// <summary>
        /// 版权信息
        /// </summary>
        public string License { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// 程序集 错误编码类型
        /// </summary>
        public Type ErrorCodeType { get; set; }
        public int ErrorCodeStart { get; set; }
        public int ErrorCodeEnd { get; set; }

        /// <summary>
        /// Namespace prefixes to skip during InitialAsync; set them before the walk runs, because a
        /// finished walk is never repeated.
        /// </summary>
        public string[] IgnoreNamespaces { get; set; }
        public bool IsReady { get; private set; }

        /// <summary>
        /// 插件就绪时间
        /// </summary>
        public long ReadyTime { get; private set; }
        #endregion

        /// <summary>
        /// A null assembly throws ArgumentNullException. Each missing descriptive attribute falls
        /// back to an empty string, except the file version, which defaults to 1.0.0.0.
        /// </summary>
        public MetaPlugin(Assembly assembly, string category, bool isFramework)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            _assembly = assembly;
            Category = category;
            AssemblyName = assembly.GetName().Name;
            object[] attributes = _assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
            Description = attributes.Length != 0 ? (attributes[0] as AssemblyDescriptionAttribute).Description : "";
            attributes = _assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
            Title = attributes.Length != 0 ? (attributes[0] as AssemblyTitleAttribute).Title : "";
            attributes = _assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
            Developer = attributes.Length != 0 ? (attributes[0] as AssemblyCompanyAttribute).Company : "";
            attributes = _assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            License = attributes.Length != 0 ? (attributes[0] as AssemblyCopyrightAttribute).Copyright : "";
            attributes = _assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
            Code = attributes.Length != 0 ? (attributes[0] as AssemblyProductAttribute).Product : "";
            attributes = _assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
            Version = attributes.Length != 0 ? (attributes[0] as AssemblyFileVersionAttribute).Version : "1.0.0.0";

            IgnoreNamespaces = new string[] { };
            IsFramework = isFramework;
            IsReady = false;
        }

        public void Initial(Action<Type> callback, MetaPluginInitialErrorHander errorHandler)
        {
            // Blocks the calling thread until the async walk completes; failures inside the walk
            // are already routed to errorHandler rather than thrown.
            InitialAsync(callback, errorHandler).Wait();
        }

        public async Task InitialAsync(Action<Type> callback, MetaPluginInitialErrorHander errorHandler)
        {
            // A second call returns at once, even after a failed walk, because IsReady and
            // ReadyTime are set unconditionally at the end.
            if (IsReady) return;
            try
            {
                var types = _assembly.GetTypes();
                foreach (var type in types)
                {
                    // Compiler-generated types are skipped entirely and never reach the callback.
                    if (type.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    // The callback sees every other type, including generic, namespace-less,
                    // ignored and enum types, before any filter below.
                    callback(type);
                    if (type.IsGenericType) continue;

                    //忽略处理条件
                    if (string.IsNullOrEmpty(type.Namespace)) continue;
                    if (IgnoreNamespaces != null)
                    {
                        if (IgnoreNamespaces.Length > 0)
                        {
                            // Matching is a plain string prefix test: an entry "App.Data" skips
                            // App.Data.Models but also App.DataTools.
                            if (IgnoreNamespaces.Select(x => type.Namespace.StartsWith(x)).Contains(true))
                            {
                                continue;
                            }
                        }
                    }

                    if (type.IsEnum)
                    {
                        // Top-level enums of either visibility and internal nested enums are
                        // registered with zh_CN text; other nested enums, such as public nested
                        // ones, are skipped, and no enum reaches InitialTypeAync.
                        if (type.IsPublic || type.IsNotPublic || type.IsNestedAssembly)
                        {
                            EnumsContainer.InitialEnum(type, LangCode.zh_CN);
                        }
                        continue;
                    }

                    // Types are awaited one at a time in assembly order, so InitialTypeAync calls
                    // within one walk never overlap.
                    await InitialTypeAync(type);
                }
            }
            catch (System.Exception ex)
            {
                // An exception from GetTypes, the callback, enum registration or InitialTypeAync
                // ends the whole loop, so later types are not processed; a null errorHandler drops
                // the report.
                if (errorHandler!=null) errorHandler("初始化组件:" + AssemblyName + "，发生异常:" + ex.ToString());
            }

            ReadyTime = DateTime.Now.ToLongTimeStamp();
            IsReady = true;
        }

        /// <summary>
        /// Subclass hook for each non-generic, non-enum type that passed the namespace filters.
        /// </summary>
        protected abstract Task InitialTypeAync(Type type);

        /// <summary>
        /// 初始化枚举
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lang"></param>
        public void InitialEnum<T>(LangCode lang = LangCode.zh_CN) where T : struct
        {
            EnumsContainer.InitialEnum<T>(lang);
        }

        /// <summary>
        /// 初始化宿主
        /// </summary>
        /// <param name="services"></param>
        public void AddServices(params IService[] services)
        {
            ServicesContainer.AddServices(services);
        }        

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="THandler"></typeparam>
        public virtual void Subscribe<THandler>()
            where THandler : class, IMessageHandlerService, new()
        {
            // Needs an IMessageClientHostService already registered in ServicesContainer, because
            // the result is used without a null check; the call blocks until SubscribeAsync
            // finishes.
            var client = ServicesContainer.GetService<IMessageClientHostService>();
            client.SubscribeAsync<THandler>().Wait();
        }

        /// <summary>
        /// 注册消息发布器
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        public virtual void PublisherRegister<TMessage>() where TMessage:PublishMessage
        {
            // Same blocking pattern as Subscribe, here registering a publisher for TMessage.
            var client = ServicesContainer.GetService<IMessageClientHostService>();
            client.PublisherRegisterAsync<TMessage>().Wait();
        }

        /// <summary>
        /// 加载本地模板
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        public virtual void LoadLocalTemplate<TData>() where TData : class, IWfData
        {
            // Needs a registered IWorkflowClientHostService; LoadLocalTemplate's result is not
            // used.
            var client = ServicesContainer.GetService<IWorkflowClientHostService>();
            client.LoadLocalTemplate<TData>();
        }
    }
}
