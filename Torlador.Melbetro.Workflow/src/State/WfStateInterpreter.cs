/*
 * Holds a workflow state machine: states keyed by lowercased code, the list of paths leaving each
 * state, paths keyed by source and target code, and a start state and end states. States must be
 * added before any path that starts from them. ComputeState picks an entity's current state by
 * running every state's Validate on the entity's data, and the start state wins only when no other
 * state matches.
 */
using Torlador.Melbetro.Core;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow.State
{
    using Exception = System.Exception;
    /// <summary>
    /// WfStateInterpreter
    /// </summary>
    public class WfStateInterpreter : IWfStateInterpreter
    {
        /// <summary>
        /// 标识
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 状态列表
        /// </summary>
        public IWfState[] States { get { return _states.Values.ToArray(); } }

        /// <summary>
        /// 路径列表
        /// </summary>
        public IWfPath[] Paths { get { return _paths.Values.ToArray(); } }

        /// <summary>
        /// 起始状态
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IWfState StartState { get; protected set; }
        /// <summary>
        /// Reads StartState, so it throws until a start state is set; StartState itself is excluded
        /// from XML, JSON and data-contract serialization by its attributes, while this name
        /// property carries none of them.
        /// </summary>
        public string StartStateName { get { return StartState.Name; } }
        /// <summary>
        /// 结束状态(IWfState集合)
        /// </summary> 
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public IWfState[] EndStates { get; protected set; }
        /// <summary>
        /// Projects each end state's Name; like StartStateName it needs EndStates to be set.
        /// </summary>
        public string[] EndStatesName { get { return EndStates.Select(p => p.Name).ToArray(); } }

        /// <summary>
        /// 状态表
        /// <para>Key:状态，Value:状态</para>
        /// </summary>
        private Dictionary<string, IWfState> _states = new Dictionary<string, IWfState>();

        /// <summary>
        /// 状态路径表
        /// <para>Key:状态标识，Value:path集合</para>
        /// </summary>
        private Dictionary<string, List<IWfPath>> _state_paths = new Dictionary<string, List<IWfPath>>();

        /// <summary>
        /// 路径表
        /// <para>Key:规则:Source.Name+-+Target.Name（避免同时存在多个状态满足条件时，无法正确判断其转移规则的情况），Value:path</para>
        /// </summary>
        private Dictionary<string, IWfPath> _paths = new Dictionary<string, IWfPath>();

        /// <summary>
        /// 构造一个具有指定值的新实例。
        /// </summary>
        /// <param name="key">工作流设置标识（对象初始化时必填项。）</param>
        /// <param name="name">工作流设置名称（显示用，可不填。）</param>
        public WfStateInterpreter(string key = "", string name = "")
        {
            Key = key;
            Name = name;
        }

        /// <summary>
        /// Start and end states given here are not put into the state table; they still have to be
        /// added with AddState.
        /// </summary>
        public WfStateInterpreter(string key, string name, IWfState startState, params IWfState[] endStates) : this(key, name)
        {
            StartState = startState;
            EndStates = endStates;
        }

        /// <summary>
        /// 构造枚举状态解释器
        /// </summary>
        public static WfEnumStateInterpreter<T> BuildEnumStateInterpreter<T>() where T : struct
        {
            return new WfEnumStateInterpreter<T>();
        }

        /// <summary>
        /// 将指定信息添加到状态表中
        /// </summary>
        /// <param name="states">指定信息</param>
        public void AddState(params IWfState[] states)
        {
            foreach (var state in states)
            {
                // Codes are compared lowercased, so Draft and draft count as one state and the
                // later one is dropped without error. Each new state also gets an empty path list,
                // which AddPath relies on.
                if (!ContainsState(state.Code.ToLower()))
                {
                    _states.Add(state.Code.ToLower(), state);
                    _state_paths.Add(state.Code.ToLower(), new List<IWfPath>());
                }
            }
        }

        /// <summary>
        /// 指示状态表中是否包含指定信息
        /// </summary>
        /// <param name="code">指定信息</param>
        public bool ContainsState(string code)
        {
            return _states.ContainsKey(code.ToLower());
        }

        /// <summary>
        /// 通过code获取状态表中的节点对应的值
        /// </summary>
        /// <param name="code">标识</param>
        public IWfState GetState(string code)
        {
            if (ContainsState(code))
            {
                return _states[code.ToLower()];
            }
            return null;
        }

        /// <summary>
        /// Reused by every ComputeState call and cleared at its start; keyed by each state's Code
        /// as given, not lowercased.
        /// </summary>
        Dictionary<string, IWfState> _temp = new Dictionary<string, IWfState>();
        /// <summary>
        /// 运算状态
        /// </summary>
        /// <param name="entity">工作流实体</param>
        /// <returns></returns>
        public IWfState ComputeState(IWfEntity entity)
        {
            _temp.Clear();
            foreach (var state in States)
            {
                // Only the start state is told it is the start, which is what lets a
                // condition-free start state match.
                if (state.Validate(entity.GetData(), state.Code == StartState.Code))
                {
                    _temp.Add(state.Code, state);
                }
            }

            if (_temp.Count == 0) { return null; }
            if (_temp.Count == 1) { return _temp.First().Value; }

            // With several matches the start state is set aside, so it wins only when nothing else
            // matches. Example: start A without conditions and B whose conditions hold give
            // matches A and B, and B is returned; if C also holds, both B and C remain and the
            // exception lists B,C.
            var innerTempList = new List<IWfState>();
            var innerTempCode = "";
            foreach (var state in _temp.Values)
            {
                if (state.Code == StartState.Code)
                {
                    continue;
                }

                innerTempList.Add(state);
                innerTempCode += state.Code + ",";
            }

            if (innerTempList.Count > 1)
            {
                throw new Exception("多个状态（" + innerTempCode.Trim(',') + "）同时存在，请检查各状态条件设置是否唯一。");
            }

            // At least one state remains here, since _temp held two or more distinct codes and
            // only one of them can equal the start code.
            return innerTempList[0];
        }

        /// <summary>
        /// 将指定信息添加到路径表中
        /// </summary>
        /// <param name="paths">指定信息</param>
        public void AddPath(params IWfPath[] paths)
        {
            foreach (var path in paths)
            {
                if (!ContainsPath(path.Source.Code, path.Target.Code))
                {
                    // The path is stored under its own Code while ContainsPath and GetPath build
                    // source-target keys, so those lookups find it only when its Code is
                    // Source.Code, a hyphen and Target.Code, ignoring case. The source state must
                    // already be added, or the list lookup below throws KeyNotFoundException.
                    _paths.Add(path.Code.ToLower(), path);
                    _state_paths[path.Source.Code.ToLower()].Add(path);
                }
            }
        }

        /// <summary>
        /// 指示路径表中是否包含指定信息
        /// </summary>
        /// <param name="startState">开始的状态</param>
        /// <param name="endState">结束的状态</param>
        /// <returns></returns>
        public bool ContainsPath(string startState, string endState)
        {
            // Example: ContainsPath("Draft", "Approved") looks for the key draft-approved.
            return _paths.ContainsKey((startState + "-" + endState).ToLower());
        }

        /// <summary>
        /// 通过code获取某条路径
        /// </summary>
        /// <param name="startState">开始的状态</param>
        /// <param name="endState">结束的状态</param>
        /// <returns></returns>
        public IWfPath GetPath(string startState, string endState)
        {
            var code = (startState + "-" + endState).ToLower();
            if (_paths.ContainsKey(code))
            {
                return _paths[code];
            }
            return null;
        }
    }
}
