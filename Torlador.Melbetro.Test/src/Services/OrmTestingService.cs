/*
 * Singleton testing service with the inherited action registry and no action factories of its own.
 */
using Torlador.Melbetro.Core;


namespace Torlador.Melbetro.Test.Services
{
    public class OrmTestingService : Core.BaseUnitTestingService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }

    }
}
