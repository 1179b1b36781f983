/*
 * Service contract for reading workflow templates: one call returns all templates as strings, and
 * another returns one template's details for a template key.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Core
{
    public interface IWorkflowHostSDKClientService : IService
    {
        /// <summary>
        /// GetAllTemplates
        /// </summary>
        Task<string[]> GetAllTemplatesAsync();

        /// <summary>
        /// GetTemplateInfo
        /// </summary>
        Task<IWfTemplateInfo> GetTemplateInfoAsync(string templateKey);
    }
}
