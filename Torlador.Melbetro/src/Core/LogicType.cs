using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 逻辑类型
    /// </summary>
    public enum LogicType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 并且
        /// </summary>
        [Value("and")]
        AND,

        /// <summary>
        /// 或者
        /// </summary>
        [Value("or")]
        OR,
        // the name the Workflow engine (027, WfEnumState) uses
        Or = OR
    }
}
