namespace Torlador.Melbetro.Workflow;

/// <summary>
/// A workflow node. Enter, Execute and Exit take the same ActionEventArgs shape. Validate passes
/// when any one of the Conditions holds, and isStart tells it whether the process is at its first
/// stage.
/// </summary>
public interface IWfState
{
    /// <summary>
    /// 父节点状态编码
    /// </summary>
    string ParentCode { get; }

    /// <summary>
    /// 状态编码
    /// </summary>
    string Code { get; }

    /// <summary>
    /// 状态名称
    /// </summary>
    string Name { get; }

    /// <summary>
    /// 原始值
    /// </summary>
    object Value { get; }

    /// <summary>
    /// 状态约束
    /// </summary>
    IWfStateCondition[] Conditions { get; }

    /// <summary>
    /// 进入状态
    /// </summary>
    /// <param name="e"></param>
    void Enter(ActionEventArgs e);

    /// <summary>
    /// 执行逻辑
    /// </summary>
    /// <param name="e"></param>
    void Execute(ActionEventArgs e);

    /// <summary>
    /// 退出状态
    /// </summary>
    /// <param name="e"></param>
    void Exit(ActionEventArgs e);

    /// <summary>
    /// 验证约束（若同个状态配置了多个约束，多个约束会进行或验证）
    /// </summary>
    /// <param name="data"></param>
    /// <param name="isStart">是否流程起始阶段</param>
    /// <returns></returns>
    bool Validate(object data, bool isStart);
}
