/*
 * Service contract with one parameterless operation that loads timer jobs and returns nothing.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job;

public interface ITimerJobLoaderService : IService
{
    void LoadJobs();
}
