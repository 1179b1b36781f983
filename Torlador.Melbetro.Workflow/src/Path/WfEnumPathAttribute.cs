using System;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Path
{
    /// <summary>
    /// 工作流跳转过程属性
    /// 枚举式定义工作流属性时用以定义工作流状态间的跳转过程，并且定义对应的动作，设置工作流跳转过程
    /// 时执行的动作。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfEnumPathAttribute : Attribute
    {

        /// <summary>
        /// 跳转名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 目标枚举值
        /// </summary>
        public int TargetEnum { get; protected set; }

        /// <summary>
        /// 工作流过程时所需要执行方法名称
        /// </summary>
        public string ActionCode { get; private set; }

        /// <summary>
        /// 工作流跳转过程属性
        /// </summary>
        /// <param name="name">跳转名称</param>
        /// <param name="target">目标枚举值</param>
        /// <param name="actionCode">跳转过程时执行方法名称</param>
        public WfEnumPathAttribute(string name, int target, string actionCode)
        {
            // No argument is checked, so name and actionCode may be null.
            Name = name;
            TargetEnum = target;
            ActionCode = actionCode;
        }

        /// <summary>
        /// 根据当前类型的当前枚举值构造工作流状态
        /// </summary>
        /// <typeparam name="T">属于哪个枚举类型</typeparam>
        /// <param name="enum">当前的属于枚举类型中的哪个枚举值属性</param>
        /// <returns>工作流可能会跳转到的下一状态</returns>
        public WfEnumState<T> GetState<T>(T @enum) where T : struct
        {
            // Builds a new interpreter for T on every call and returns the state for the given
            // value.
            return WfStateInterpreter.BuildEnumStateInterpreter<T>().GetState(@enum);
        }
    }
}
