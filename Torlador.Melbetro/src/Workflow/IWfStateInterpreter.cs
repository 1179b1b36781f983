namespace Torlador.Melbetro.Workflow;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

/// <summary>
/// 节点流转解释器（管理流转状态、路由）
/// </summary>
public interface IWfStateInterpreter
{
    /// <summary>
    /// 获取起始状态
    /// </summary>
    [JsonIgnore]
    [IgnoreDataMember]
    [XmlIgnore]
    IWfState StartState { get; }

    /// <summary>
    /// 获取所有终结状态
    /// </summary>
    [JsonIgnore]
    [IgnoreDataMember]
    [XmlIgnore]
    IWfState[] EndStates { get; }

    /// <summary>
    /// 获取所有路径
    /// </summary>
    IWfPath[] Paths { get; }

    /// <summary>
    /// 获取所有状态
    /// </summary>
    IWfState[] States { get; }

    /// <summary>
    /// 添加状态
    /// </summary>
    /// <param name="state"></param>
    void AddState(params IWfState[] state);

    /// <summary>
    /// 判断状态是否存在
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    bool ContainsState(string code);

    /// <summary>
    /// 根据编码获取状态
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    IWfState GetState(string code);

    /// <summary>
    /// 计算流程状态
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    IWfState ComputeState(IWfEntity entity);

    /// <summary>
    /// 添加路径
    /// </summary>
    /// <param name="paths"></param>
    void AddPath(params IWfPath[] paths);

    /// <summary>
    /// 获取路径
    /// </summary>
    /// <param name="startState"></param>
    /// <param name="targetState"></param>
    /// <returns></returns>
    IWfPath GetPath(string startState, string targetState);

    /// <summary>
    /// 是否包含路径
    /// </summary>
    /// <param name="startState"></param>
    /// <param name="targetState"></param>
    /// <returns></returns>
    bool ContainsPath(string startState, string targetState);
}
