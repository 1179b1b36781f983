/*
 * The state machine behind a dispatcher. It holds the current State of one entity of type TEntry
 * and registers events between named start and end states. It moves that state through InvokeEvent
 * or SetState. IWfEntity stores its state as an int, while the engine works with IWfState objects.
 */
using System.Text.Json.Serialization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow;

public interface IWfEngine<TEntry>
{
    [XmlIgnore]
    [JsonIgnore]
    [IgnoreDataMember]
    IWfState State { get; }
    string StateText { get; }
    string TemplateKey { get; }
    string TemplateName { get; }
    TEntry Entity { get; }
    void AddEvent(string startState, string endState, params IWfEvent[] events);
    bool ContainsEvent(string eventName);
    IWfEvent GetEvent(string eventName);
    bool IsEndState(IWfState state);
    bool IsStartState(IWfState state);
    void SetState(IWfState state);
    void Load(TEntry entity);
    void UpdateState();
    ActionInvokeReturn InvokeEvent(string targetState, params KeyValuePair<string, object>[] args);
}
public interface IWfEntity
{
    /// <summary>
    /// 数据记录的标识
    /// </summary>
    string Key { get; }
    string ParentId { get; }
    int State { get; }
    string GetKey();
    IWfData GetData();
    void Save();
}
