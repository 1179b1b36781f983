using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// Workflow节点[Enum=>Flag 状态机类型专用]
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = true)]
    public class WfEnumStateAttribute : Attribute
    {
        /// <summary>
        /// 起始节点
        /// </summary>
        public int StartState { get; private set; }

        /// <summary>
        /// 终止节点
        /// </summary>
        public int[] EndStates { get; private set; }

        /// <summary>
        /// 定义一个Enum=>Flag 状态机类型使用的Workflow节点
        /// </summary>
        /// <param name="start">起始节点</param>
        /// <param name="ends">终止节点[可以有多个节点都是终止节点]</param>
        public WfEnumStateAttribute(int start, params int[] ends)
        {
            // When no end states are passed, EndStates is an empty array, never null.
            this.StartState = start;
            this.EndStates = ends;
        }
    }
}
