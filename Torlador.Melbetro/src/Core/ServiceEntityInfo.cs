/*
 * Mutable description of a service entry: identifiers, an interface flag, a life scope, instance
 * and usage counters that start at zero, and a flag value supplied at construction.
 */
namespace Torlador.Melbetro.Core
{
    internal sealed class ServiceEntityInfo
    {
        public string EntryId { get; set; }
        public string ServiceTypeName { get; set; }
        public string ServiceTypeGUID { get; set; }

        public bool IsInterface { get; set; }

        public ServiceLifeScope Proxcy { get; set; }

        public int InstanceCount { get; set; } = 0;

        public int UsingTimes { get; set; } = 0;
        public int VFlag { get; set; }

        public ServiceEntityInfo(int v_flag)
        {
            VFlag = v_flag;
        }
    }
}
