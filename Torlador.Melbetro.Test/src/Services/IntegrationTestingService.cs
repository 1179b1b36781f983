/*
 * Singleton service that adds nothing to its base except a null monitor info; it is one of the
 * services TestApplication registers.
 */
using Torlador.Melbetro.Core;


namespace Torlador.Melbetro.Test.Services
{
    public class IntegrationTestingService : BaseService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public IntegrationTestingService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
