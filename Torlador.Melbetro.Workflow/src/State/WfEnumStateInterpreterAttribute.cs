using System;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 使用枚举定义工作流状态时的属性附加
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple =true)]
    public class WfEnumStateInterpreterAttribute : Attribute
    {
        /// <summary>
        /// 工作流开始状态
        /// </summary>
        public int StartState { get; private set; }

        /// <summary>
        /// 工作流结束状态
        /// </summary>
        public int[] EndStates { get; private set; }

        /// <summary>
        /// 构造工作流状态文件解析器
        /// </summary>
        /// <param name="start">开始状态</param>
        /// <param name="ends">结束状态</param>
        public WfEnumStateInterpreterAttribute(int start,params int[] ends)
        {
            // The ends array may be empty, giving a workflow with no end state.
            StartState = start;
            // The array is kept by reference, so later changes by the caller show through.
            EndStates = ends;
        }
    }
}
