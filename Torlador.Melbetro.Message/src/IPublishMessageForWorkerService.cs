/*
 * Worker-side contract for the publish queue: check whether it is empty, get a sleep token, and
 * drain every queued key.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message;

internal interface IPublishMessageForWorkerService : IService
{
    bool IsEmpty { get; }

    CancellationToken GetSleepCanncelToken(bool reset);


    Task PublishAllAsync();
}
