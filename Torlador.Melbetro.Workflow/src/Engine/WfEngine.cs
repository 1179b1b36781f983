/*
 * Drives one workflow instance by pairing a template with a loaded entity and tracking that
 * entity's current state. Load and UpdateState ask the template's state machine to compute the
 * state from the entity, then pass it to SetState, which runs the old state's exit step and the
 * new state's enter and execute steps. GetEvent and GetAction look in the engine's own
 * dictionaries first and then in the template's. Invoking an event runs its action, when one is
 * found, against the entity and then recomputes and re-enters the state. A template must therefore
 * be supplied at construction, and Load must run before any call that depends on the state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow.Engine
{
    using Exception = System.Exception;
    /// <summary>
    /// 工作流引擎
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    [Serializable]
    class WfEngine<TEntity> : IWfEngine<TEntity> where TEntity : class, IWfEntity
    {
        /// <summary>
        /// 状态
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public IWfState State
        {
            get;
            private set;
        }

        /// <summary>
        /// 状态文本
        /// </summary>
        public string StateText
        {
            get
            {
                // Reads State.Name, so it needs a state already set by Load or SetState.
                return State.Name;
            }
        }

        /// <summary>
        /// 模板
        /// </summary>
        [XmlIgnore, JsonIgnore, IgnoreDataMember]
        public IWfTemplate Template
        {
            get;
            protected set;
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get
            {
                // The template-derived properties read straight through Template, which is set by
                // the public constructor or by a derived class.
                return Template.Name;
            }
        }

        /// <summary>
        /// 模板Key
        /// </summary>
        public string TemplateKey
        {
            get
            {
                return Template.Key;
            }
        }

        /// <summary>
        /// 实体
        /// </summary>
        public TEntity Entity
        {
            get; private set;
        }

        /// <summary>
        /// Per-instance registrations. Lookups check these before the template's own events and
        /// actions, so an entry here shadows a template entry with the same name.
        /// </summary>
        private Dictionary<string, IWfEvent> _events;
        private Dictionary<string, IWfAction> _actions;

        private WfEngine()
        {
            this._events = new Dictionary<string, IWfEvent>();
            this._actions = new Dictionary<string, IWfAction>();
        }

        public WfEngine(IWfTemplate template)
        {
            this._events = new Dictionary<string, IWfEvent>();
            this._actions = new Dictionary<string, IWfAction>();
            this.Template = template;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="entity"></param>
        public void Load(TEntity entity)
        {
            // Entity must be assigned before SetState, which refuses to run while Entity is null.
            this.Entity = entity;
            // The state is derived from the entity, not stored in the engine, so loading an entity
            // gives whatever state its data implies.
            IWfState state = this.Template.StateMachine.ComputeState(this.Entity);
            this.SetState(state);
        }

        /// <summary>
        /// 状态是否为开始转态
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool IsStartState(IWfState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // States are compared by Code, so a different state object with the same code still
            // counts as the start state.
            return this.Template.StateMachine.StartState.Code == state.Code;
        }

        /// <summary>
        /// 状态是否为结束状态
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public bool IsEndState(IWfState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // Starts as false, so a template with no end states reports false; the loop stops at
            // the first end state whose code matches.
            bool result = false;
            foreach (IWfState endState in this.Template.StateMachine.EndStates)
            {
                result = endState.Code == state.Code;
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="state"></param>
        /// <exception cref="Exception"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public void SetState(IWfState state)
        {
            if (this.Entity == null)
            {
                throw new Exception("设置工作流状态失败：工作流未加载，无法获取状态。");
            }
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // One argument object, built from the current entity, is shared by the exit, enter and
            // execute steps.
            ActionEventArgs args = new ActionEventArgs(Entity);
            // On the first call there is no previous state, so only enter and execute run. Setting
            // the same state again still exits it and enters it again.
            if (State != null)
            {
                State.Exit(args);
            }
            this.State = state;
            // State is switched before Enter and Execute run, so the engine already reports the
            // new state while they execute.
            this.State.Enter(args);
            this.State.Execute(args);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public void UpdateState()
        {
            // For entity data that changed outside an event call: the state is recomputed from the
            // entity and entered again.
            IWfState state = this.Template.StateMachine.ComputeState(this.Entity);
            this.SetState(state);
        }

        /// <summary>
        /// 添加事件
        /// </summary>
        /// <param name="startState"></param>
        /// <param name="endState"></param>
        /// <param name="events"></param>
        /// <returns></returns>
        public void AddEvent(string startState, string endState, params IWfEvent[] events)
        {
            // The path check runs once per event, so an empty events list registers nothing and
            // checks nothing. A duplicate event name makes Dictionary.Add throw, and events added
            // earlier in the same call stay registered.
            foreach (IWfEvent wfE in events)
            {
                if (Template.StateMachine.GetPath(startState, endState) == null)
                    throw new Exception($"注册事件失败：事件所指向的路径【{startState}-{endState}】不存在。");

                if (string.IsNullOrEmpty(wfE.ActionName))
                    throw new Exception($"注册事件失败：未指定ActionName值。");

                _events.Add(wfE.Name, wfE);
            }
        }

        /// <summary>
        /// 添加Action
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="handler"></param>
        /// <exception cref="Exception"></exception>
        public void AddAction(string actionName, ActionEventHandler handler)
        {
            // The action is accepted only if GetEvent finds an event under the same name as the
            // action, whether that event is registered on this engine or on the template.
            if (this.GetEvent(actionName) == null)
            {
                throw new Exception("触发事件失败：未找到注册事件【" + actionName + "】，请使用AddEvent方法注册或为方法设置WfEventMethodAttribute特性。");
            }
            // Adding a second action under a name already used on this engine throws from
            // Dictionary.Add.
            _actions.Add(actionName, new Action.WfAction(actionName, handler));
        }

        /// <summary>
        /// 根据事件名获取动作
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns></returns>
        IWfAction GetAction(string actionName)
        {
            // Engine-level actions win over template actions of the same name. A name unknown to
            // both gets null from the template.
            if (_actions.ContainsKey(actionName))
            {
                return _actions[actionName];
            }
            else
            {
                return Template.GetAction(actionName);
            }
        }

        /// <summary>
        /// 获取事件
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IWfEvent GetEvent(string name)
        {
            // A null name already throws here in ContainsKey. An empty name falls through to the
            // template, which throws ArgumentNullException, and an unknown name yields null.
            if (!_events.ContainsKey(name))
            {
                return Template.GetEvent(name);
            }
            else
            {
                return _events[name];
            }
        }

        /// <summary>
        /// 是否包含事件
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ContainsEvent(string name)
        {
            // True if either the engine or the template knows the name.
            return _events.ContainsKey(name) || Template.ContainsEvent(name);
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="targetState"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public ActionInvokeReturn InvokeEventByTargetState(string targetState, params KeyValuePair<string, object>[] args)
        {
            // State.Code is read before any check, so the engine must already be loaded. Example:
            // with current state A and targetState B, the path from A to B is looked up, then the
            // event named on that path.
            IWfPath path = Template.StateMachine.GetPath(State.Code, targetState);
            // A failed lookup comes back as an unsuccessful ActionInvokeReturn with a message
            // rather than as an exception.
            if (path == null)
                return new ActionInvokeReturn(new ActionInvokeArgument(args), null, false, $"触发事件失败：未找到路径{State.Code}-{targetState}。");
            var wfEvent = GetEvent(path.EventName);
            if (wfEvent == null)
                return new ActionInvokeReturn(new ActionInvokeArgument(args), null, false, $"触发事件失败：未找到事件{path.EventName}。");
            var action = GetAction(wfEvent.ActionName);
            if (action != null)
            {
                // The new state is not taken from the path's target. It is recomputed from the
                // entity after the action has run, so the action's changes to the entity decide
                // where the workflow ends up.
                var result = action.Execute(Entity, args);
                var theState = Template.StateMachine.ComputeState(Entity);
                SetState(theState);
                // The action's own result is returned; the state change above does not alter it.
                return result;
            }
            else
                return new ActionInvokeReturn(null, null, false, "事件关联的Action(" + wfEvent.ActionName + ")不存在");
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public ActionInvokeReturn InvokeEvent(string eventName, params KeyValuePair<string, object>[] args)
        {
            // Same flow as InvokeEventByTargetState, but the event is found by name with no path
            // lookup, so it runs whatever the current state is.
            var wfEvent = GetEvent(eventName);
            if (wfEvent == null)
                return new ActionInvokeReturn(new ActionInvokeArgument(args), null, false, $"触发事件失败：未找到事件{eventName}");
            var action = GetAction(wfEvent.ActionName);
            if (action != null)
            {
                var result = action.Execute(Entity, args);
                var theState = Template.StateMachine.ComputeState(Entity);
                SetState(theState);
                return result;
            }
            else
                return new ActionInvokeReturn(new ActionInvokeArgument(args), null, false, $"事件关联的Action({wfEvent.ActionName})不存在");

        }
    }

    /// <summary>
    /// 实体引擎
    /// </summary>
    [Serializable]
    class WfEntityEngine : WfEngine<WfSelfEntity>, IWfEngine<IWfEntity>
    {
        /// <summary>
        /// Exposes the typed entity through the non-generic engine interface.
        /// </summary>
        IWfEntity IWfEngine<IWfEntity>.Entity
        {
            get
            {
                return this.Entity;
            }
        }


        /// <summary>
        /// WfFactory picks the template from the WfSelf data. The constructor then loads a new
        /// WfSelfEntity, whose own constructor resets the data's state to Initialized before the
        /// state machine computes the state.
        /// </summary>
        public WfEntityEngine(WfSelf wfSelf) : base(WfFactory.GetTemplate(wfSelf))
        {
            this.Load(new WfSelfEntity(wfSelf));
            // Falls back to the template's Initialized state, looked up by the enum member's name.
            if (this.State == null)
            {
                this.SetState(Template.StateMachine.GetState(WfSeflEntityState.Initialized.ToString()));
            }
        }

        void IWfEngine<IWfEntity>.Load(IWfEntity data)
        {
            // Entities of any other type are ignored without an error, and the current entity
            // stays loaded.
            if (data is WfSelfEntity)
            {
                this.Load((WfSelfEntity)data);
            }
        }
    }
}
