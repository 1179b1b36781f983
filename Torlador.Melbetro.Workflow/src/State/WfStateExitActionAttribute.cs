/*
 * Marks an enum field with a method to run when the workflow leaves that state. Its checks and its
 * IsService rule match those of the enter and execute action attributes.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.State
{
    /// <summary>
    /// 工作流状态退出时动作
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfStateExitActionAttribute:Attribute
    {
        /// <summary>
        /// 需要执行的方法名称
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 所需要执行的方法是不是标准的服务方法
        /// </summary>
        public bool IsService
        {
            get;
            private set;
        }

        /// <summary>
        /// 工作流状态所属的工作流动作类实例
        /// </summary>
        public Type ActionClass { get; set; }

        /// <summary>
        /// 新建工作流状态退出时动作
        /// </summary>
        /// <param name="actionClass">执行工作流退出动作的类</param>
        /// <param name="methodName">退出时该执行的方法名称</param>
        public WfStateExitActionAttribute(Type actionClass, string methodName)
        {
            // A null class, or a null or empty method name, throws ArgumentNullException when the
            // attribute is read.
            if (actionClass == null)
            {
                throw new ArgumentNullException("actionClass");
            }

            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            ActionClass = actionClass;
            MethodName = methodName;
            // Only an interface that inherits IService sets IsService; for a class it stays false.
            if (actionClass.IsInterface)
            {
                IsService = actionClass.GetInterface(typeof(IService).FullName) != null;
            }
        }
    }
}
