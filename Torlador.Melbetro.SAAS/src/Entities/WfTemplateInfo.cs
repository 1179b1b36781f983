/*
 * Plain settable data holder for a workflow template: its key and name, plus arrays of its states,
 * paths, actions and events.
 */
using Torlador.Melbetro.Workflow;

namespace Torlador.Melbetro.SAAS.Entities
{
    internal class WfTemplateInfo : IWfTemplateInfo
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public IWfState[] States { get; set; }

        public IWfPath[] Paths { get; set; }

        public IWfAction[] Actions { get; set; }

        public IWfEvent[] Events { get; set; }
    }
}
