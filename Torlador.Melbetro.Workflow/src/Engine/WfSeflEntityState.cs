using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Path;

namespace Torlador.Melbetro.Workflow.Engine
{
    /// <summary>
    /// 枚举状态
    /// </summary>
    [WfEnumState((int)WfSeflEntityState.Initialized, (int)WfSeflEntityState.Stop, (int)WfSeflEntityState.End)]
    enum WfSeflEntityState
    {
        /// <summary>
        /// 初始化
        /// </summary>
        [Text("已初始化", LangCode.zh_CN)]
        [WfEnumPath("启动", (int)WfSeflEntityState.Loaded, "Load")]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.Initialized)]
        Initialized = 0,

        /// <summary>
        /// 装载
        /// </summary>
        [Text("已加载", LangCode.zh_CN)]
        [WfEnumPath("加载", (int)WfSeflEntityState.Started, "Start")]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.Loaded)]
        Loaded = 1,

        /// <summary>
        /// 启动
        /// </summary>
        [Text("已启动", LangCode.zh_CN)]
        [WfEnumPath("处理", (int)WfSeflEntityState.Processing, "Process")]
        [WfEnumPath("挂起", (int)WfSeflEntityState.Hangup, "Hangup")]
        [WfEnumPath("终止", (int)WfSeflEntityState.Stop, "Stop")]
        [WfEnumPath("结束", (int)WfSeflEntityState.End, "End")]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.Started)]
        Started = 2,

        /// <summary>
        /// 挂起
        /// </summary>
        [Text("已挂起", LangCode.zh_CN)]
        [WfEnumPath("激活", (int)WfSeflEntityState.Started, "Restart")]
        [WfEnumPath("终止", (int)WfSeflEntityState.Stop, "Stop")]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.Hangup)]
        Hangup = 3,

        /// <summary>
        /// 处理
        /// </summary>
        [Text("办理中", LangCode.zh_CN)]
        [WfEnumPath("办理完", (int)WfSeflEntityState.Started, "ProcessCompleted")]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.Processing)]
        Processing = 4,

        /// <summary>
        /// 中止
        /// </summary>
        [Text("已中止", LangCode.zh_CN)]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.Stop)]
        Stop = 5,

        /// <summary>
        /// 结束
        /// </summary>
        [Text("已结束", LangCode.zh_CN)]
        [WfStateCondition("State", OperatorType.Equal, WfSeflEntityState.End)]
        End = 6,
    }
}
