/*
 * Answers the workflow-host SDK client interface with fixed default results; neither method
 * contacts an SDK, and both return already-completed tasks.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Workflow;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS.Core;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    /// WorkflowSDKClientService
    /// </summary>
    public class WorkflowSDKClientService : SDKBaseService, IWorkflowHostSDKClientService
    {
        #region Property
        /// <summary>
        /// 生存类型
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            // Transient: a new instance per resolution.
            get { return ServiceLifeScope.Transient; }
        }
        #endregion

        #region Lifetime
        /// <summary>
        /// WorkflowSDKClientService
        /// </summary>
        public WorkflowSDKClientService() 
        {
            
        }
        #endregion

        #region IWorkflowHostSDKClientService

        public async Task<string[]> GetAllTemplatesAsync()
        {
            // Always yields an empty array, never null.
            return await Task.FromResult(new string[0]);
        }


        public async Task<IWfTemplateInfo> GetTemplateInfoAsync(string templateKey) 
        {
            // Returns a new default-constructed WfTemplateInfo whatever templateKey is, so the key
            // has no effect and the result is never null.
            return await Task.FromResult(new Torlador.Melbetro.SAAS.Entities.WfTemplateInfo());
        }

        #endregion
    }
}
