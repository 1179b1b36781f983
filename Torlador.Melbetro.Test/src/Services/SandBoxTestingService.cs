/*
 * Singleton service registered by TestApplication, passing false to its base constructor and
 * reporting no monitor info.
 */
using Torlador.Melbetro.Core;


namespace Torlador.Melbetro.Test.Services
{
    public class SandBoxTestingService : BaseService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public SandBoxTestingService() : base(false)
        {
        }

        public void AddMockData<T>(string actionName, T returnData)
        {
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
