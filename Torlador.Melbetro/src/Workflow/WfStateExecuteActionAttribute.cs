/*
 * Attribute naming a method, and the type that owns it, to be run while a workflow state executes.
 * Without an AttributeUsage of its own it has the C# default usage: any target, at most once per
 * target.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 状态执行事件委托方法
    /// </summary>
    public class WfStateExecuteActionAttribute : Attribute
    {
        /// <summary>
        /// 事件执行方法名称
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 事件执行方法是否基于服务实例 
        /// </summary>
        public bool IsService { get; private set; }

        /// <summary>
        /// 事件执行方法是否静态方法
        /// </summary>
        public bool IsStatic { get; private set; }

        /// <summary>
        /// 方法所属类型
        /// </summary>
        public Type ActionClass { get; set; }

        /// <summary>
        /// 状态执行事件委托
        /// </summary>
        /// <param name="actionClass">事件所属类型</param>
        /// <param name="methodName">指向方法名称</param>
        public WfStateExecuteActionAttribute(Type actionClass, string methodName)
        {
            if (actionClass == null)
            {
                throw new ArgumentNullException("actionClass");
            }

            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }

            this.ActionClass = actionClass;
            // IsStatic is set to true for every instance, whatever actionClass and methodName are.
            this.IsStatic = true;
            this.MethodName = methodName;

            // Uses the same IsService rule as the enter and exit attributes: true only when
            // actionClass is an interface that inherits IService.
            if (actionClass.IsInterface)
            {
                if (actionClass.GetInterface(typeof(IService).FullName) != null)
                {
                    this.IsService = true;
                }
            }
        }
    }
}
