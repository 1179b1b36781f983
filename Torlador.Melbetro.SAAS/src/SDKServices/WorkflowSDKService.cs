/*
 * Declares part of an SDK service built on SDKBaseService and overrides its lifetime scope to
 * ServiceLifeScope.Singleton.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    public partial class WorkflowSDKService : SDKBaseService
    {
        public WorkflowSDKService()
            : base()
        {

        }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    }
}
