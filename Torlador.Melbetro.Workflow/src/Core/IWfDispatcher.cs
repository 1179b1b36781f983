/*
 * Declares a dispatcher that drives one workflow instance. It holds the instance record
 * (WfEntity), the business entity, and two states: the workflow state and the lifecycle state of
 * SelfEngine. Its lifecycle methods share names with WfEntityStates path actions such as Load,
 * Start, Hangup, Stop and End. DoAction and InvokeEvent run named actions and events with loose
 * object arguments.
 */
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.State;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.AOP;

namespace Torlador.Melbetro.Workflow.Core
{
    /// <summary>
    /// 无业务实体调度器，只能执行无参action,用于流程的某一段
    /// </summary>
    public interface IWfDispatcher
    {       
        bool IsAction { get; }
        string Key { get; }
        /// <summary>
        /// WfEntity 实体,用于流程的一个流程实例，有自己的状态
        /// </summary>
        IWfEntity WfEntity { get; }
        /// <summary>
        /// 业务实体, 暂时只考虑权限方面的service
        /// </summary>
        object Entity { get; }

        /// <summary>
        /// 当前工作流状态
        /// </summary>
        IWfState State { get; }
        /// <summary>
        ///  WfEntityEngine状态
        /// </summary>
        IWfState EngineState { get; }

        /// <summary>
        /// 业务实体的WfEntity
        /// </summary>
        WfEntityEngine SelfEngine { get; }

        /// <summary>
        /// Takes the entity as object; IWfDispatcher&lt;T&gt; adds a typed overload.
        /// </summary>
        void Load(object data);
        void End();
        void Hangup();
        void Start();
        void ProcessBegin();
        void ProcessEnd();
        void Stop();
        void DoAction(string actionName, params object[] args);
        void UpdateState();

        void InvokeEvent(string eventCode, params object[] args);
        void InvokeEventHandler(string eventCode, EventActionHandler<object> handler);

        string GetEntityKey();
    }
}
