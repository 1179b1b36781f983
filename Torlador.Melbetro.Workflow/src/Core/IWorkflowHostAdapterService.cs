/*
 * Asynchronous host service that lists template keys and loads a template's info by key.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWorkflowHostAdapterService : IService
    {
        Task<string[]> GetAllTemplatesAsync();

        Task<IWfTemplateInfo> GetTemplateInfoAsync(string templateKey);
    }
}
