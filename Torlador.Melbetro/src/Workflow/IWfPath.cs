/*
 * A named transition, identified by Code, from a Source state to a Target state, naming the event
 * to fire before the Target is entered.
 */
using System.Text.Json.Serialization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow;

public interface IWfPath
{
    string Name { get; }
    /// <summary>
    /// 状态对应关系代码
    /// </summary>
    string Code { get; }
    /// <summary>
    /// 对应关系的 Source
    /// </summary>
    [XmlIgnore]
    [JsonIgnore]
    [IgnoreDataMember]
    IWfState Source { get; }
    [XmlIgnore]
    [JsonIgnore]
    [IgnoreDataMember]
    IWfState Target { get; }
    /// <summary>
    /// 进入指定状态前得先触发的事件
    /// </summary>
    string EventName { get; }
}
