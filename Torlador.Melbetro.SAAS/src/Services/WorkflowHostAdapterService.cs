/*
 * Per-runtime adapter that stores a host key and reads workflow templates through the resolved SDK
 * client service.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Core;
using Torlador.Melbetro.Workflow;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// Each call is passed to _client without change, so its results and exceptions reach the
    /// caller directly.
    /// </summary>
    public class WorkflowHostAdapterService : BaseService, IWorkflowHostAdapterService
    {
        /// <summary>
        /// 流程主机SDK客户端
        /// </summary>
        private IWorkflowHostSDKClientService _client;

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Runtime;

        /// <summary>
        /// 主机Key
        /// </summary>
        public string HostKey { get; private set; } = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkflowHostAdapterService(string hostKey) : base(false)
        {
            this.HostKey = hostKey;
            // The client is resolved once, when the object is built, and is reused by every later
            // call.
            this._client = this.GetService<IWorkflowHostSDKClientService>();
        }

        /// <summary>
        /// 异步获取所有模板Key
        /// </summary>
        public async Task<string[]> GetAllTemplatesAsync()
        {
            return await this._client.GetAllTemplatesAsync();
        }

        /// <summary>
        /// 异步获取模板信息
        /// </summary>
        public async Task<IWfTemplateInfo> GetTemplateInfoAsync(string templateKey)
        {
            // The templateKey is passed through without any check.
            return await this._client.GetTemplateInfoAsync(templateKey);
        }
    }
}
