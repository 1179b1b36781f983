/*
 * Builds a state machine from an enum type by reflection. Each enum member becomes a WfEnumState
 * whose text, conditions, enter, execute and exit actions and parent come from attributes on that
 * member. WfEnumPathAttribute entries on members become paths between their states, and the enum's
 * WfEnumStateAttribute names the start and end states. Everything is stored in the base
 * WfStateInterpreter tables, so later lookups go by member name, ignoring case.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Workflow.Path;
using System.ComponentModel;
using System.Reflection;

namespace Torlador.Melbetro.Workflow.State
{
    using Exception = System.Exception;
    /// <summary>
    /// 枚举状态解释器
    /// </summary>
    /// <typeparam name="TState">枚举类型</typeparam>
    public class WfEnumStateInterpreter<TState> : WfStateInterpreter where TState : struct
    {
        /// <summary>
        /// Reads the states and paths from the enum fields, and the start and end states from the
        /// enum's WfEnumStateAttribute.
        /// </summary>
        public WfEnumStateInterpreter()
        {
            // GetFields returns the enum members plus the instance field value__ that holds an
            // enum's underlying value, which both loaders skip. States load before paths because
            // each path looks its two states up with GetState, and AddPath needs the source
            // state's path list to exist.
            var fields = typeof(TState).GetFields();
            LoadStates(fields);
            LoadPaths(fields);
            // The enum must carry WfEnumStateAttribute; without it attr is null and the next line
            // throws.
            var attr = typeof(TState).GetCustomAttribute<WfEnumStateAttribute>();
            StartState = GetState(attr.StartState.ConvertTo<TState>());
            EndStates = attr.EndStates.Select(p => (IWfState)GetState(p.ConvertTo<TState>())).ToArray();
        }

        private void LoadStates(FieldInfo[] fields)
        {
            // Parents are only recorded during the pass and linked after it, so a member may name
            // a parent declared later in the enum.
            var subStates = new Dictionary<TState, WfSubStateAttribute>();
            foreach (var info in fields)
            {
                // ContainsState ignores case, so a member whose name equals an already loaded
                // member's name apart from case is skipped.
                if (info.Name == "value__" || ContainsState(info.Name))
                {
                    continue;
                }

                var desc = info.GetCustomAttribute<DescriptionAttribute>();
                var conditions = info.GetCustomAttributes<WfStateConditionAttribute>();
                // Display text falls back to the member name when the member has no
                // DescriptionAttribute.
                var text = desc != null ? desc.Description : info.Name;
                var enumValue = info.Name.ConvertTo<TState>();
                var state = new WfEnumState<TState>(text, enumValue, conditions.ToArray());

                var subState = info.GetCustomAttribute<WfSubStateAttribute>();
                if (subState != null)
                {
                    subStates.Add(state.Value, subState);
                }

                foreach (var action in info.GetCustomAttributes<WfStateEnterActionAttribute>())
                {
                    var actionType = action.ActionClass;
                    var methodName = action.MethodName;

                    // GetMethod searches public methods by name only; a missing method stops
                    // loading with an exception naming the class and method, and several overloads
                    // of that name make GetMethod throw AmbiguousMatchException.
                    var actionMethod = actionType.GetMethod(methodName);
                    if (actionMethod == null)
                    {
                        throw new Exception("在类【" + actionType.FullName + "】中,未找到可用方法【" + methodName + "】。");
                    }

                    // A non-service action has no instance to call it on, so its method must be
                    // static.
                    if (!action.IsService && !actionMethod.IsStatic)
                    {
                        throw new Exception("类【" + actionType.FullName + "】不是服务接口时,方法【" + methodName + "】必须是静态方法。");
                    }

                    if (action.IsService)
                    {
                        // The service is resolved once, here, and that same captured instance is
                        // used for every later call of this action.
                        var _service = ServicesContainer.GetService(actionType);
                        state.EnterActions += (sender, e) => (ActionInvokeReturn)actionMethod.Invoke(_service, new object[] { sender, e });
                    }
                    else
                    {
                        // For a static method the target given to Invoke is ignored; the method
                        // receives the state as sender and the event args.
                        state.EnterActions += (sender, e) => (ActionInvokeReturn)actionMethod.Invoke(sender, new object[] { sender, e });
                    }
                }

                // Execute actions go through the same checks and binding as the enter actions
                // above.
                foreach (var action in info.GetCustomAttributes<WfStateExecuteActionAttribute>())
                {
                    var actionType = action.ActionClass;
                    var methodName = action.MethodName;

                    var actionMethod = actionType.GetMethod(methodName);
                    if (actionMethod == null)
                    {
                        throw new Exception("在类【" + actionType.FullName + "】中,未找到可用方法【" + methodName + "】。");
                    }

                    if (!action.IsService && !actionMethod.IsStatic)
                    {
                        throw new Exception("类【" + actionType.FullName + "】不是服务接口时,方法【" + methodName + "】必须是静态方法。");
                    }

                    if (action.IsService)
                    {
                        var _service = ServicesContainer.GetService(actionType);
                        state.ExecuteActions += (sender, e) => (ActionInvokeReturn)actionMethod.Invoke(_service, new object[] { sender, e });
                    }
                    else
                    {
                        state.ExecuteActions += (sender, e) => (ActionInvokeReturn)actionMethod.Invoke(sender, new object[] { sender, e });
                    }
                }

                // Exit actions go through the same checks and binding as the enter actions above.
                foreach (var action in info.GetCustomAttributes<WfStateExitActionAttribute>())
                {
                    var actionType = action.ActionClass;
                    var methodName = action.MethodName;

                    var actionMethod = actionType.GetMethod(methodName);
                    if (actionMethod == null)
                    {
                        throw new Exception("在类【" + actionType.FullName + "】中,未找到可用方法【" + methodName + "】。");
                    }

                    if (!action.IsService && !actionMethod.IsStatic)
                    {
                        throw new Exception("类【" + actionType.FullName + "】不是服务接口时,方法【" + methodName + "】必须是静态方法。");
                    }

                    if (action.IsService)
                    {
                        var _service = ServicesContainer.GetService(actionType);
                        state.ExitActions += (sender, e) => (ActionInvokeReturn)actionMethod.Invoke(_service, new object[] { sender, e });
                    }
                    else
                    {
                        state.ExitActions += (sender, e) => (ActionInvokeReturn)actionMethod.Invoke(sender, new object[] { sender, e });
                    }
                }

                // The state is added only after all its handlers are attached, so an exception
                // above leaves it out of the table.
                AddState(state);
            }

            foreach (var enumValue in subStates.Keys)
            {
                var state = subStates[enumValue];

                // Links each collected child to its parent by enum value; at this point every
                // member's state has been added.
                GetState(enumValue).Parent = GetState(state.ParentState.ConvertTo<TState>());
            }
        }

        private void LoadPaths(FieldInfo[] fields)
        {
            foreach (var info in fields)
            {
                if (info.Name == "value__")
                {
                    continue;
                }

                // Each WfEnumPathAttribute on a member adds a path from that member's state to the
                // TargetEnum state, carrying the attribute's Name and ActionCode.
                foreach (var attr in info.GetCustomAttributes<WfEnumPathAttribute>())
                {
                    AddPath(new WfPath(attr.Name, GetState(info.Name.ConvertTo<TState>()), GetState(attr.TargetEnum.ConvertTo<TState>()), attr.ActionCode));
                }
            }
        }

        /// <summary>
        /// Hides the string-keyed base GetState with an enum-keyed one: the key is the member name,
        /// which the base lowercases, and a missing state comes back as null through the cast.
        /// </summary>
        public new WfEnumState<TState> GetState(TState @enum)
        {
            string code = @enum.ToString();
            return (WfEnumState<TState>)base.GetState(code);
        }
    }
}
