using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow.Path
{
    /// <summary>
    /// Path
    /// </summary>
    [Serializable]
    public class WfPath : IWfPath
    {
        /// <summary>
        /// 路径名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 路径标识
        /// </summary>
        public string Code { get { return Source.Code + "-" + Target.Code; } }

        /// <summary>
        /// 原始状态
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public IWfState Source { get; private set; }

        /// <summary>
        /// 目标状态
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public IWfState Target { get; private set; }

        /// <summary>
        /// 触发事件
        /// </summary>
        public string EventName { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sourcse"></param>
        /// <param name="target"></param>
        /// <param name="eventName"></param>
        public WfPath(string name, IWfState sourcse, IWfState target, string eventName)
        {
            // The arguments are stored as given. Code reads Source.Code and Target.Code, so it
            // throws if either state is null.
            Name = name;
            Source = sourcse;
            // Code is built on each read as source code, a hyphen, then target code. For example,
            // states "A" and "B" give "A-B".
            Target = target;
            // This name is what the engine looks up when a transition is fired by target state.
            EventName = eventName;
        }
    }
}
