/*
 * Service contract that turns an executor into a task object, watches action objects, checks
 * whether a task object is complete and awards it.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.ORM;
using System.Threading.Tasks;

namespace Torlador.PelroLix.Tasking
{
    /// <summary>
    /// 任务观察中间件
    /// </summary>
    public interface ITaskWatcherService : IService
    {
        /// <summary>
        /// 获取任务对象：如果不存在则创建往任务表中插入
        /// </summary>
        /// <param name="executor">做任务的对象</param>
        ITaskObject GetTaskObject(ITaskExecutor executor);

        Task WatchAsync(ITaskActionObject actionObject);

        /// <summary>
        /// IsCompelete is synchronous, unlike WatchAsync and AwardAsync.
        /// </summary>
        bool IsCompelete(ITaskObject taskObject);

        Task AwardAsync(ITaskObject taskObject);
    }

    public interface ITaskActionObject
    {
        string Key { get; }
    }
}
