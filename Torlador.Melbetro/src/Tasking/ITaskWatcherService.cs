/*
 * Declares a service that looks up an executor's task object, watches action objects
 * asynchronously, checks completion and awards prizes.
 */
using Torlador.Melbetro.Core;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Tasking;

public interface ITaskWatcherService : IService
{
   ITaskObject GetTaskObject(ITaskExecutor executor);
    Task WatchAsync(ITaskActionObject actionObject);
    bool IsCompelete(ITaskObject taskObject);
    Task AwardAsync(ITaskObject taskObject);
}
