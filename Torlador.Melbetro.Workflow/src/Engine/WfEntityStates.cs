/*
 * Defines the lifecycle of a workflow instance as an enum whose attributes describe a state
 * machine. Each member carries a description, logging on enter and exit through IWfStateLogger,
 * its outgoing paths, and a condition on the entity's State property. Each path attribute gives a
 * display name, the target state's number and an action code.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;
using System.ComponentModel;

namespace Torlador.Melbetro.Workflow.Engine
{
    /// <summary>
    /// Initialized (0) is the start state. Stop (5) and End (6) are the end states, and neither has
    /// outgoing paths.
    /// </summary>
    [WfEnumState((int)WfEntityStates.Initialized, new int[] { (int)WfEntityStates.Stop, (int)WfEntityStates.End })]
    public enum WfEntityStates
    {
        // The condition compares State with the member itself, so it matches only an entity
        // already holding this value. Paths in order: Initialized goes to 1 through Load, and
        // Loaded goes to 2 through Start. Started branches to 3 (Hangup), 4 (Process), 5 (Stop) or
        // 6 (End). Hangup returns to 2 through Restart or goes to 5 through Stop. Processing
        // returns to 2 through ProcessCompleted, so an instance can be processed again after each
        // round.
        [Description("已初始化")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfEnumPath("启动", 1, "Load")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.Initialized)]
         Initialized = 0,

        [Description("已加载")]
        [WfEnumPath("加载", 2, "Start")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.Loaded)]
        Loaded = 1,

        [Description("已启动")]      
        [WfEnumPath("处理", 4, "Process")]
        [WfEnumPath("挂起", 3, "Hangup")]
        [WfEnumPath("终止", 5, "Stop")]
        [WfEnumPath("结束", 6, "End")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.Started)]       
        Started = 2,

        [Description("已挂起")]
        [WfEnumPath("激活", 2, "Restart")]
        [WfEnumPath("终止", 5, "Stop")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.Hangup)]
        Hangup = 3,

        [Description("办理中")]
        [WfEnumPath("办理完", 2, "ProcessCompleted")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.Processing)]
        Processing = 4,

        [Description("已中止")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.Stop)]
        Stop = 5,

        [Description("已结束")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("State", OperatorType.Equal, WfEntityStates.End)]
        End = 6
      
    }
}
