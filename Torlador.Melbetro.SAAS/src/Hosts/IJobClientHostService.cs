/*
 * Contract for registering timer providers and job workers by generic type, plus two asynchronous
 * setup steps; RegisterJobProvider and AddJobWorker need a parameterless constructor,
 * AddJobProvider does not.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS.Entities;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    public interface IJobClientHostService : IService
    {
        void AddJobProvider<T>() where T : ITimerProvider;
        void AddJobWorker<T>() where T : IJobWorker, new();

        Task RegisterJobProvider<T>() where T : ITimerProvider, new();
        Task InitialJobHost();
    }
}
