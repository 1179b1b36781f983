/*
 * Forwards workflow template queries to the workflow host SDK client service, which is resolved
 * once in the constructor, and returns its results unchanged.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow;
using Torlador.Melbetro.Workflow.Core;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// 远程工作流托管主机的客户端代理，该服务不是在工作流主机上，而是在工作流主机的远程，所有交互操作都是通过接口调用来完成。
    /// </summary>
    public class WorkflowHostAdapterBySDKService : BaseService, IWorkflowHostAdapterService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        private SAAS.Core.IWorkflowHostSDKClientService _client;

        public WorkflowHostAdapterBySDKService(string hostKey) : base(false)
        {
            HostKey = hostKey;
            _client = GetService<SAAS.Core.IWorkflowHostSDKClientService>();
        }

        /// <summary>
        /// Stored from the constructor but not passed to either template call; GetTemplateInfoAsync
        /// looks templates up by template key alone.
        /// </summary>
        public string HostKey { get; private set; } = "";
        public override IMonitorInfo GetMonitorInfo() => null;

        public async Task<string[]> GetAllTemplatesAsync()
        {
            return await _client.GetAllTemplatesAsync();
        }

        public async Task<IWfTemplateInfo> GetTemplateInfoAsync(string templateKey)
        {
            return await _client.GetTemplateInfoAsync(templateKey);
        }
    }
}
