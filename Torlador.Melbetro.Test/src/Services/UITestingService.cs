/*
 * Singleton service that adds nothing to its base except a null monitor info; TestApplication
 * registers it with the other testing services.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Test.Services
{
    public class UITestingService : BaseService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public UITestingService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
