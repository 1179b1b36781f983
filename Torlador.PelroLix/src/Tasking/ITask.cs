/*
 * Types describing tasks: TaskAction gives Create, Update, Read and Delete one bit each (1, 2, 4,
 * 8), so a task can accept several actions ORed together, for example Create | Update = 3. ITask
 * is issued by an ITaskIssuer and records its actions and a start and end time; ITaskObject ties
 * an executor to a task through TaskKey, and ITaskPrize names a prize and its count.
 */
using Torlador.Melbetro.Attributes;
using System.Security.Cryptography.X509Certificates;

namespace Torlador.PelroLix.Tasking
{
    /// <summary>
    /// 完成的任务内容
    /// </summary>
    public enum TaskAction
    {
        /// <summary>
        /// 创建
        /// </summary>
        [Text("创建新对象表示完成任务")]
        Create = 0b0000_0001,
        /// <summary>
        /// 更新
        /// </summary>
        [Text("修改对象表示完成任务")]
        Update = 0b0000_0010,
        /// <summary>
        /// 查看
        /// </summary>
        [Text("查看对象表示完成任务")]
        Read = 0b0000_0100,
        /// <summary>
        /// 删除
        /// </summary>
        [Text("删除对象表示完成任务")]
        Delete = 0b0000_1000
    }

    public interface ITask : ITaskIssuer
    {
        string TaskName { get; }


        string TaskActionTypeFullName { get; }
        /// <summary>
        /// The bit layout of TaskAction lets this hold more than one action.
        /// </summary>
        TaskAction Actions { get; }

        long StartTime { get; set; }

        long EndTime { get; set; }
    }



    public interface ITaskExecutor
    {
        string ExecutorTypeFullName { get; }
        string ExecutorObjectKey { get; }
        string ExecutorName { get; }
        string ExecutorImage { get; }
    }

    public interface ITaskIssuer
    {
        string IssuerTypeFullName { get; }
        string IssuerObjectKey { get; }
        string IssuerName { get; }
        string IssuerImage { get; }
    }

    public interface ITaskObject : ITaskExecutor
    {
        string TaskKey { get; set; }
    }

    public interface ITaskPrize
    {
        string Name { get; }
        string PrizeTypeFullName { get; }
        int Count { get; }
    }
}
