namespace Torlador.Melbetro.Workflow;

/// <summary>
/// Data shape of a template. States can be reassigned, while Paths, Actions and Events are
/// read-only here.
/// </summary>
public interface IWfTemplateInfo
{
    /// <summary>
    /// 模板编码
    /// </summary>
    string Key { get; set; }

    /// <summary>
    /// 流程名称
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// 节点
    /// </summary>
    IWfState[] States { get; set; }

    /// <summary>
    /// 动作路径
    /// </summary>
    IWfPath[] Paths { get; }

    /// <summary>
    /// 流程动作
    /// </summary>
    IWfAction[] Actions { get; }

    /// <summary>
    /// 流程事件
    /// </summary>
    IWfEvent[] Events { get; }
}
