/*
 * Names the class and the method that a workflow state runs while it executes. It has no
 * AttributeUsage, so the .NET defaults apply: any target, and at most one per element.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 工作流执行时动作
    /// 一般执行的是工作流内容，应该使用静态方法，而不是IService接口。
    /// 但是为了不发生冲突，特殊说明。
    /// </summary>
    public class WfStateExecuteActionAttribute:Attribute
    {
        /// <summary>
        /// 工作流状态需要执行的方法名称
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 所需要执行的方法是否标准的方法
        /// </summary>
        public bool IsService
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否是静态方法
        /// </summary>
        public bool IsStatic { get; private set; }

        /// <summary>
        /// 工作流状态所属的工作流动作类实例
        /// </summary>
        public Type ActionClass { get; set; }

        /// <summary>
        /// 新建工作流的执行时动作
        /// </summary>
        /// <param name="actionClass">执行工作流动作的类</param>
        /// <param name="methodName">进入时该执行的方法名称</param>
        public WfStateExecuteActionAttribute(Type actionClass, string methodName)
        {
            if (actionClass == null)
            {
                throw new ArgumentNullException("actionClass");
            }

            // Either missing argument throws ArgumentNullException when the attribute is read by
            // reflection.
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            ActionClass = actionClass;
            // IsStatic is set true for every instance; no constructor argument can change it.
            IsStatic = true;
            MethodName = methodName;
            // Only an interface that inherits IService, matched by full name, sets IsService; a
            // class leaves it false.
            if (actionClass.IsInterface)
            {
                IsService = actionClass.GetInterface(typeof(IService).FullName) != null;
            }
        }

    }
}
