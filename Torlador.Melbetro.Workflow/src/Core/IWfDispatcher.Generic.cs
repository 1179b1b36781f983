/*
 * Extends the dispatcher with a typed business entity. Entity is narrowed to T, a WfEngine<T>
 * handles the entity's flow, and Load and event handlers take T instead of object.
 */
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.State;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.AOP;

namespace Torlador.Melbetro.Workflow.Core
{
    /// <summary>
    /// 无业务实体调度器，只能执行无参action
    /// </summary>
    public interface IWfDispatcher<T>: IWfDispatcher
        where T : ActionEntityBase
    {
        /// <summary>
        /// 业务实体 
        /// </summary>
        new T Entity { get; }

        /// <summary>
        /// 流程处理引擎(业务实体流程处理，主要为了访达用于流程的转换)
        /// </summary>
        WfEngine<T> WfBizEngine { get; }

        /// <summary>
        /// Overloads the object-based Load of IWfDispatcher with a typed one.
        /// </summary>
        void Load(T data);
       
      
        void InvokeEventHandler(string eventCode, EventActionHandler<T> handler);

    }
}
