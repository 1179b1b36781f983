/*
 * Represents one enum member as a workflow state: its code is the member's name, its display name
 * is the given text, and its conditions decide whether entity data is in this state. Enter, Exit
 * and Execute raise the handler lists that WfEnumStateInterpreter fills from action attributes.
 * WfStateInterpreter.ComputeState calls Validate on every state to find the current one.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 用默认解析器将枚举序列化为状态(<seealso cref="IWfState"/>)。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class WfEnumState<T> : IWfState<T> where T : struct
    {
        /// <summary>
        /// Each handler receives this state as sender; Enter, Exit and Execute raise these lists
        /// and ignore the handlers' return values.
        /// </summary>
        public event ActionEventHandler EnterActions;
        public event ActionEventHandler ExitActions;
        public event ActionEventHandler ExecuteActions;

        /// <summary>
        /// Gives an empty string rather than null when the state has no parent, so callers can
        /// compare or concatenate the result directly.
        /// </summary>
        public string ParentCode
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.Code;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Has a setter because the parent is assigned after construction; WfEnumStateInterpreter
        /// links it from WfSubStateAttribute once every state exists.
        /// </summary>
        public IWfState Parent { get; set; }

        public string Code { get; private set; }

        public string Name { get; private set; }

        public IWfStateCondition[] Conditions { get; private set; }

        /// <summary>
        /// Getter-only, so it is fixed by the constructor; the explicit interface property below
        /// hands the same value out boxed.
        /// </summary>
        public T Value { get; }

        object IWfState.Value => Value;

        public WfEnumState()
        {
        }

        public WfEnumState(string text, T value, params IWfStateCondition[] conditions)
        {
            Name = text;
            // Code is the enum member's name, e.g. Approved for a member Approved, and
            // WfStateInterpreter stores the state under that code lowercased.
            Code = value.ToString();
            Value = value;
            Conditions = conditions;
        }

        public void Enter(ActionEventArgs e)
        {
            // An event with no handlers is null, and invoking it would throw
            // NullReferenceException, which is why each raiser checks first.
            if (EnterActions != null)
            {
                EnterActions(this, e);
            }
        }

        public void Exit(ActionEventArgs e)
        {
            if (ExitActions != null)
            {
                ExitActions(this, e);
            }
        }

        public void Execute(ActionEventArgs e)
        {
            if (ExecuteActions != null)
            {
                ExecuteActions(this, e);
            }
        }

        /// <summary>
        /// Conditions sharing a Group fold left to right into one result per group; Or
        /// short-circuits when the running result is true.
        /// </summary>
        public bool Validate(object data, bool isStart = false)
        {
            // A state without conditions matches only when the caller marks it as the start state,
            // so a condition-free start state is always a candidate and any other condition-free
            // state never is.
            if (Conditions.Length == 0)
            {
                return isStart;
            }

            bool result = true;

            var tempState = new Dictionary<string, bool>();
            foreach (var condition in Conditions)
            {
                // The first condition of a group seeds the group's value and its own LogicOp is
                // not read; later conditions fold in with their LogicOp. Example: conditions g1
                // true, g1 Or false, g2 And false give g1 = true and g2 = false.
                if (tempState.ContainsKey(condition.Group))
                {
                    result = tempState[condition.Group];
                    if (condition.LogicOp == LogicType.Or)
                    {
                        tempState[condition.Group] = result || condition.Validate(data);
                    }
                    else
                    {
                        tempState[condition.Group] = result && condition.Validate(data);
                    }
                }
                else
                {
                    tempState.Add(condition.Group, condition.Validate(data));
                }
            }

            // With one group the group result is returned. With several, each group joins the
            // groups before it by the GroupLogicOp of its first condition (And by default).
            if (tempState.Keys.Count == 1)
            {
                return tempState.First().Value;
            }
            else
            {
                // Continuing the example: result starts at true from g1; if g2's first condition
                // has GroupLogicOp Or the answer is true, otherwise false. A condition that is not
                // a WfStateConditionAttribute yields a null op, which counts as And.
                result = tempState.First().Value;
                foreach (var group in tempState.Keys.Skip(1))
                {
                    var groupOp = (Conditions.First(c => c.Group == group) as WfStateConditionAttribute)?.GroupLogicOp;
                    result = groupOp == LogicType.Or ? result || tempState[group] : result && tempState[group];
                }
                return result;
            }
        }
    }
}
