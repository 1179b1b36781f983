using System;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 工作流状态解析器配置文件
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class WfStateInterpreterAttribute:Attribute
    {
        /// <summary>
        /// 状态所属的枚举类型
        /// </summary>
        public Type EnumType {get; set;}

        /// <summary>
        /// 工作流状态文件解析器
        /// </summary>
        /// <param name="enumType">状态所属的枚举类型</param>
        public WfStateInterpreterAttribute(Type enumType)
        {
            // Throws NullReferenceException if enumType is null.
            if (!enumType.IsEnum)
            {
                throw new Exception("为类设置WfStateInterpreterAttribute时，type参数必须为枚举类型。");
            }
            EnumType = enumType;
        }

        /// <summary>
        /// 工作流枚举状态文解析器
        /// </summary>
        /// <param name="enumType">状态所属的枚举类型</param>
        /// <param name="start">开始状态</param>
        /// <param name="ends">结束状态</param>
        public WfStateInterpreterAttribute(Type enumType, object start, params object[] ends)
            : this(enumType)
        {

        }
    }
}
