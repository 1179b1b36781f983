/*
 * Binds an entity class to a state interpreter built over an enum: the attribute records the enum
 * type and, when asked, creates a WfEnumStateInterpreter closed over that enum.
 */
using System;
using Torlador.Melbetro.Workflow.State;
using Torlador.Melbetro.Workflow.Path;

namespace Torlador.Melbetro.Workflow.Attributes
{
    using Exception = System.Exception;
    /// <summary>
    /// 枚举状态解释器
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class WfEnumStateInterpreterAttribute : WfStateInterpreterAttribute
    {
        public Type EnumType { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="enumType"></param>
        public WfEnumStateInterpreterAttribute(string name,Type enumType)
        {
            this.Name = name;
            // A non-enum type is rejected here, when the attribute is instantiated, before any
            // interpreter is built.
            if (!enumType.IsEnum)
            {
                throw new Exception("Argument enumType must be enum tyle");
            }
            this.EnumType = enumType;
            
        }

        public override IWfStateInterpreter GetStateInterpreter(Type entityType)
        {
            // entityType is not used. Each call builds a new interpreter, e.g.
            // WfEnumStateInterpreter<WfSeflEntityState> for the attribute on WfSelfEntity.
            return (IWfStateInterpreter)Activator.CreateInstance(typeof(WfEnumStateInterpreter<>).MakeGenericType(this.EnumType));
        }
    }
}
