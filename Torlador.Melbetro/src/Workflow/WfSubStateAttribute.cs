using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 子状态[用作组合状态]
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfSubStateAttribute : Attribute
    {
        /// <summary>
        /// 当前状态的父状态
        /// </summary>
        public int ParentState { get; private set; }

        /// <summary>
        /// 定义一个Workflow的组合节点
        /// </summary>
        /// <param name="parent">当前状态的父状态</param>
        public WfSubStateAttribute(int parent)
        {
            // The parent is kept as a plain int, and no check is made that a matching state
            // exists. One field may have several parents.
            this.ParentState = parent;
        }
    }
}
