using System;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 用枚举表示工作流时，需要定义子节点
    /// 所有定义了该属性附加的枚举值为子节点，属性附加
    /// 的构造参数中，指明了其父节点的枚举值。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple =true)]
    public class WfSubStateAttribute : Attribute
    {
        /// <summary>
        /// 父亲节点
        /// </summary>
        public int ParentState { get; private set; }

        /// <summary>
        /// 工作流子节点
        /// </summary>
        /// <param name="parent">父节点</param>
        public WfSubStateAttribute(int parent)
        {
            // The parent is stored as an int, the underlying value of the parent enum field.
            ParentState = parent;
        }
    }
}
