/*
 * Marks an enum field with a method to run when the workflow enters that state, naming the class
 * that holds the method and the method's name; one field may carry several.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.State
{

    /// <summary>
    /// 工作流状态进入时动作
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfStateEnterActionAttribute:Attribute
    {
        /// <summary>
        /// 工作流状态进入时需要执行的方法名称
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 是不是标准的工作流状态进入时动作方法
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
        /// 新建工作流状态进入时动作
        /// </summary>
        /// <param name="actionClass">执行工作流进入动作的类</param>
        /// <param name="methodName">进入时需要执行的方法名称</param>
        public WfStateEnterActionAttribute(Type actionClass, string methodName)
        {
            // A null class, or a null or empty method name, throws ArgumentNullException when the
            // attribute is constructed, which happens when it is read by reflection.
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
            // IsService stays false for a class. For an interface it is true only if that
            // interface inherits IService, which is found by full name.
            if (actionClass.IsInterface)
            {
                IsService = actionClass.GetInterface(typeof(IService).FullName) != null;
            }
        }

    }
}
