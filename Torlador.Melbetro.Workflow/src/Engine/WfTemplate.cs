/*
 * Describes a workflow template for one data type. On construction it reads the WfTemplate
 * attribute on TWfData to find the entity type and the class that holds the action methods, then
 * asks the WfStateInterpreter attribute on the entity type for the state machine. It then scans
 * the action class for attributed methods and registers each one as an action; a method marked as
 * an event method is registered as an event as well. Engines consult these dictionaries after
 * their own, and the state machine's paths link a pair of states to an event name.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Attributes;
using Torlador.Melbetro.Workflow.Path;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow.Engine
{
    using Exception = System.Exception;
    /// <summary>
    /// 工作流模板
    /// </summary>
    /// <typeparam name="TWfData"></typeparam>
    public class WfTemplate<TWfData> : IWfTemplate
        where TWfData : class, IWfData
    {
        /// <summary>
        /// 模板Key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 数据模型类型
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public Type ModelType { get; set; }

        /// <summary>
        /// 实体类型
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public Type EntityType { get; set; }

        /// <summary>
        /// 自动化调用方法所处的类
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public Type ActionClass
        {
            get; set;
        }

        /// <summary>
        /// Action集合
        /// </summary>
        public IWfAction[] Actions
        {
            get
            {
                // Each read builds a new array from the dictionary, so changing the array does not
                // alter the template's set.
                return _actions.Values.ToArray();
            }
        }

        /// <summary>
        /// 事件集合
        /// </summary>
        public IWfEvent[] Events
        {
            get
            {
                return _events.Values.ToArray();
            }
        }

        /// <summary>
        /// 流程转换器
        /// </summary>
        public IWfStateInterpreter StateMachine
        {
            get;
            protected set;
        }

        /// <summary>
        /// Keyed by name. Every add goes through Dictionary.Add, so a name can be registered only
        /// once per template.
        /// </summary>
        private Dictionary<string, IWfAction> _actions = new Dictionary<string, IWfAction>();
        private Dictionary<string, IWfEvent> _events = new Dictionary<string, IWfEvent>();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <exception cref="Exception"></exception>
        public WfTemplate(string key, string name)
        {
            Key = key;
            Name = name;
            ModelType = typeof(TWfData);
            // The entity type and the action class both come from this attribute, and both must be
            // known before the interpreter and the methods can be loaded.
            var wTempAtt = ModelType.GetCustomAttribute<WfTemplateAttribute>();
            if (wTempAtt == null)
            {
                throw new Exception("Not Found WfTemplateAttribute on Class " + ModelType.FullName);
            }
            EntityType = wTempAtt.WfEntityType;
            ActionClass = wTempAtt.ActionClass;
            var wStateAtt = EntityType.GetCustomAttribute<WfStateInterpreterAttribute>();
            if (wStateAtt == null)
            {
                throw new Exception("Not Found WfStateInterpreterAttribute on Class " + EntityType.FullName);
            }
            // The interpreter attribute decides the kind of state machine, e.g. an enum-based one
            // for WfSelfEntity or one from the dynamic interpreter service for WfCommonEntity.
            StateMachine = wStateAtt.GetStateInterpreter(EntityType);
            // Runs last because it reads ActionClass, which is set above.
            LoadMethods();
        }

        void LoadMethods(bool inherit=true)
        {
            // Both static and instance public methods are scanned; with inherit set to false,
            // inherited methods are left out.
            var flgs = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            if (!inherit)
            {
                flgs |= BindingFlags.DeclaredOnly;
            }
            foreach (var m in ActionClass.GetMethods(flgs))
            {
                // An event method becomes both an event and an action, each keyed by the method
                // name; the event refers to its action by the action's Name.
                var eventAtt = m.GetCustomAttribute<WfEventMethodAttribute>(true);
                if (eventAtt != null)
                {
                    var action = new WfAction(m);
                    _events.Add(m.Name, new Path.WfEvent(m.Name, eventAtt.Text, action.Name));
                    // Attributed overloads share one method name, so the second of them makes
                    // Dictionary.Add throw.
                    _actions.Add(m.Name, action);
                }
                else if(m.GetCustomAttribute<WfActionAttribute>()!=null)
                {
                    _actions.Add(m.Name, new WfAction(m));
                }
            }
        }

        /// <summary>
        /// 添加一个Action
        /// </summary>
        /// <param name="actions"></param>
        public void AddAction(params IWfAction[] actions)
        {
            // When Dictionary.Add throws on a duplicate name, the actions added before it stay
            // registered.
            foreach (var a in actions)
            {
                _actions.Add(a.Name, a);
            }
        }

        /// <summary>
        /// 是否包含指定Action
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns></returns>
        public bool ContainsAction(string actionName)
        {
            return _actions.ContainsKey(actionName);
        }

        /// <summary>
        /// 获取指定Action
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public IWfAction GetAction(string actionName)
        {
            // A null or empty name throws ArgumentNullException; an unknown name returns null.
            if (string.IsNullOrEmpty(actionName))
            {
                throw new ArgumentNullException(actionName);
            }
            if (!_actions.ContainsKey(actionName))
            {
                return null;
            }
            return _actions[actionName];
        }

        /// <summary>
        /// 添加事件
        /// </summary>
        /// <param name="events"></param>
        public void AddEvent(params IWfEvent[] events)
        {
            foreach (var e in events)
            {
                _events.Add(e.Name, e);
            }
        }

        /// <summary>
        /// 是否包含事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public bool ContainsEvent(string eventName)
        {
            return _events.ContainsKey(eventName);
        }

        /// <summary>
        /// 根据事件代码获取事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public IWfEvent GetEvent(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentNullException(eventName);
            }
            if (!_events.ContainsKey(eventName))
            {
                return null;
            }
            return _events[eventName];
        }

        /// <summary>
        /// 根据起始状态及目标状态获取事件
        /// </summary>
        /// <param name="startState"></param>
        /// <param name="endState"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public IWfEvent GetEvent(string startState, string endState)
        {
            // A missing path throws, while an existing path whose event is not registered returns
            // null.
            IWfPath path = StateMachine.GetPath(startState, endState);
            if (path == null)
            {
                throw new Exception("Not Found Path :" + startState + "-" + endState);
            }
            if (!_events.ContainsKey(path.EventName))
            {
                return null; 
            }
            return _events[path.EventName];
        }
    }
}
