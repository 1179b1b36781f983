namespace Torlador.Melbetro.Workflow;

/// <summary>
/// Name must be unique within an engine, so GetEvent and ContainsEvent can look events up by it.
/// </summary>
public interface IWfEvent
{
    /// <summary>
    /// 这个名称在整个引擎中具有唯一性
    /// </summary>
    string Name { get; }
    /// <summary>
    /// 展示给用户的名称，可以重复
    /// </summary>
    string Text { get; }
    string ActionName { get; set; }
}
public interface IWfEventArgs
{
    /// <summary>
    /// 事件名称
    /// </summary>
    string Name { get; }
    /// <summary>
    /// 事件代码
    /// </summary>
    string EventCode { get; }
    /// <summary>
    /// 获取事件数据
    /// </summary>
    /// <returns></returns>
    object[] GetEventData();
}
