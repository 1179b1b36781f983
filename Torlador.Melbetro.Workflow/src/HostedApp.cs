using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Core;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.Services;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 工作流服务。
    /// </summary>
    public class HostedApp
    {
        /// <summary>
        /// 单一实例对象。
        /// </summary>
        public static HostedApp Instance { get; } = new HostedApp();

        /// <summary>
        /// 是否已启动。
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// 工作流主机Key（同 Job/Message 的 HostedApp：config 的 compName，否则主机名）。
        /// </summary>
        public string HostKey { get; } = SysMonitor.GetHostKey();

        /// <summary>
        /// 构造工作流服务。
        /// </summary>
        private HostedApp()
        {
        }

        /// <summary>
        /// 启动工作流引擎。
        /// </summary>
        /// <param name="adapterService">工作流适配服务</param>
        /// <param name="cancellation">取消令牌</param>
        public async Task StartAsync(IWorkflowHostAdapterService adapterService, CancellationToken cancellation)
        {
            // The flag is set before any template loads, so it stays true even if reading
            // templates throws part way.
            IsStarted = true;

            // Adapter and state-interpreter services are registered before templates load, so
            // template construction can resolve them from the container.
            ServicesContainer.AddServices(adapterService, new DynamicStateInterpreterService());

            //读取工作流信息
            foreach (var key in await adapterService.GetAllTemplatesAsync())
            {
                // Each template is awaited one at a time; a duplicate key throws from the factory
                // and stops the remaining loads.
                WfFactory.LoadTemplate(await adapterService.GetTemplateInfoAsync(key));
            }
        }

        /// <summary>
        /// 加载本地工作流模板。
        /// </summary>
        /// <typeparam name="TData">工作流数据类型</typeparam>
        public static void LoadLocalTemplate<TData>() where TData : class, IWfData
        {
            // Loading a local template for a type already cached returns without change, so this
            // may be called repeatedly.
            WfFactory.LoadLocalTemplate<TData>();
        }

        /// <summary>
        /// 加载工作流模板。
        /// </summary>
        /// <param name="template">工作流模板信息</param>
        public static void LoadTemplate(IWfTemplateInfo template)
        {
            // Unlike the local loader, this throws when the template key is already present.
            WfFactory.LoadTemplate(template);
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <typeparam name="TData">工作流数据类型</typeparam>
        public static IWfTemplate GetTemplate<TData>() where TData : class, IWfData
        {
            return WfFactory.GetTemplate<TData>();
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <param name="data">工作流数据</param>
        public static IWfTemplate GetTemplate(IWfData data)
        {
            return WfFactory.GetTemplate(data);
        }

        /// <summary>
        /// 获取工作流模板
        /// </summary>
        /// <param name="entity">工作流实体</param>
        public static IWfTemplate GetTemplate(IWfEntity entity)
        {
            return WfFactory.GetTemplate(entity);
        }

        /// <summary>
        /// 加载工作流实体。
        /// </summary>
        /// <typeparam name="TEntity">工作流类型</typeparam>
        /// <param name="entity">工作流实体</param>
        public static IWfDispatcher LoadEntity<TEntity>(TEntity entity) where TEntity : class, IWfEntity
        {
            // Builds, loads and registers a new engine; loading the same entity key twice throws
            // because the entity table rejects duplicates.
            return WfFactory.NewEngine(entity);
        }

        /// <summary>
        /// 获取工作流引擎。
        /// </summary>
        /// <param name="key">工作流引擎标识</param>
        /// <returns></returns>
        public static IWfDispatcher GetEngine(string key)
        {
            // Lookup is by exact key; engines are stored under the key as given, not lower-cased.
            return WfFactory.GetEngine(key);
        }
    }
}
