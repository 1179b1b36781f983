/*
 * An empty generic type restricted to IService, with only a parameterless constructor.
 */
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Core
{
    public class ServiceCollection<T> where T : IService
    {
        public ServiceCollection()
        {
        }
    }
}
