/*
 * Attribute, repeatable on a field, naming a method and the type that owns it, to be run when a
 * workflow state is entered. The constructor rejects a null type and a null or empty method name.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 状态进入事件委托方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfStateEnterActionAttribute : Attribute
    {
        /// <summary>
        /// 方法调用所属类型
        /// </summary>
        public Type ActionClass { get; set; }

        /// <summary>
        /// 调用方法名称
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 方法调用对象是否服务实例
        /// </summary>
        public bool IsService { get; private set; }

        /// <summary>
        /// WfStateEnterAction
        /// </summary>
        /// <param name="actionClass">方法调用所属类型</param>
        /// <param name="methodName">调用方法名称</param>
        public WfStateEnterActionAttribute(Type actionClass, string methodName)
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
            this.MethodName = methodName;
            // IsService is set only for an interface type that inherits IService. A class
            // implementing IService, or the IService interface itself, leaves it false, because
            // GetInterface lists inherited interfaces and not the type itself.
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
