/*
 * Declares a service with a singleton lifetime that does nothing but return null monitor
 * information; TestApplication's constructor adds one instance of it to its services container.
 */
using Torlador.Melbetro.Core;


namespace Torlador.Melbetro.Test.Services
{
    /// <summary>
    /// Singleton placeholder service registered by TestApplication.
    /// </summary>
    public class AutoTestingService : BaseService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public AutoTestingService() : base(false)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
