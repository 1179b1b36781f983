/*
 * Drives one workflow entity through its engine. Load binds data, and Start, Hangup, Stop and End
 * move its lifecycle. ProcessBegin and ProcessEnd bracket work by loading and then saving state.
 * DoAction and InvokeEvent take name-value pairs and return an ActionInvokeReturn. The generic
 * form adds a typed engine and Load for the entity type.
 */
using System.Text.Json.Serialization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow;

public interface IWfDispatcher
{
    /// <summary>
    /// 数据记录的标识
    /// </summary>
    string Key { get; }
    [XmlIgnore]
    [JsonIgnore]
    [IgnoreDataMember]
    IWfEntity WfSelfEntity { get; }
    [XmlIgnore]
    [JsonIgnore]
    [IgnoreDataMember]
    IWfState State { get; }
    [XmlIgnore]
    [JsonIgnore]
    [IgnoreDataMember]
    IWfState EngineState { get; }
    IWfEngine<IWfEntity> SelfEngine { get; }
    void Load(IWfData data);
    void End();
    void Hangup();
    void Start();
    /// <summary>
    /// 加载状态
    /// </summary>
    void ProcessBegin();
    /// <summary>
    /// 保存状态并结束当前对象的激活状态
    /// </summary>
    void ProcessEnd();
    void Stop();
    void UpdateState();
    ActionInvokeReturn DoAction(string actionName, params KeyValuePair<string, object>[] args);
    ActionInvokeReturn InvokeEvent(string eventName, params KeyValuePair<string, object>[] args);
}
public interface IWfDispatcher<TEntity> : IWfDispatcher where TEntity : IWfEntity
{
    IWfEngine<TEntity> WfBizEngine { get; }
    void Load(TEntity entity);
}
