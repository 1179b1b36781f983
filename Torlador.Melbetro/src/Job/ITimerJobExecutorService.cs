/*
 * Service contract for queuing timer jobs, by key or by job instance, each with an action and
 * description, and for running the queue.
 */
using Torlador.Melbetro.Core;
using System.Threading;
namespace Torlador.Melbetro.Job;

public interface ITimerJobExecutorService : IService
{
    bool IsEmpty { get; }
    void PutJobToQueue(string jobKey, JobActionType action, string description);
    void PutJobToQueue(ITimerJob job, JobActionType action, string description);
    void ExecuteAll();
    CancellationToken GetWaitingCancellationToken(bool reset);
}
