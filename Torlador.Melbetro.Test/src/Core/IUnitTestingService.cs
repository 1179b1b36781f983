using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Test.Core
{
    /// <summary>
    /// Base of every testing service interface; as an IService, ServicesContainer maps the
    /// services to it and to each interface derived from it.
    /// </summary>
    public interface IUnitTestingService : IService
    {
    }
}
