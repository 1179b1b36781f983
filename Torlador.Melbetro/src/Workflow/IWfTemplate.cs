namespace Torlador.Melbetro.Workflow;
using System;

/// <summary>
/// 工作流程模板
/// </summary>
public interface IWfTemplate
{
    /// <summary>
    /// 模板编码
    /// </summary>
    string Key { get; set; }

    /// <summary>
    /// 模板名称
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// 模型类型
    /// </summary>
    Type ModelType { get; set; }

    /// <summary>
    /// 模板状态解释器
    /// </summary>
    IWfStateInterpreter StateMachine { get; }

    /// <summary>
    /// 流程动作
    /// </summary>
    IWfAction[] Actions { get; }

    /// <summary>
    /// 是否包含指定动作
    /// </summary>
    /// <param name="actionName"></param>
    /// <returns></returns>
    bool ContainsAction(string actionName);

    /// <summary>
    /// 添加动作
    /// </summary>
    /// <param name="actions"></param>
    void AddAction(params IWfAction[] actions);

    /// <summary>
    /// 获取动作
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    IWfAction GetAction(string name);

    /// <summary>
    /// 添加事件
    /// </summary>
    /// <param name="events"></param>
    void AddEvent(params IWfEvent[] events);

    /// <summary>
    /// 是否包含指定事件
    /// </summary>
    /// <param name="eventName"></param>
    /// <returns></returns>
    bool ContainsEvent(string eventName);

    /// <summary>
    /// 获取事件
    /// </summary>
    /// <param name="eventName"></param>
    /// <returns></returns>
    IWfEvent GetEvent(string eventName);
}
