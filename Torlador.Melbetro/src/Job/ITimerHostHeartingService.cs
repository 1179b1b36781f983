/*
 * Service contract whose only operation registers a host and returns it as an ITimerHost.
 */
using Torlador.Melbetro.Core;
namespace Torlador.Melbetro.Job;

public interface ITimerHostHeartingService : IService
{
    ITimerHost RegisterHost();
}
