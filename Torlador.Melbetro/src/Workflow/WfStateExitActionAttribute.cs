/*
 * Attribute, repeatable on a field, naming a method and its owning type to be called when a
 * workflow state is left; it mirrors WfStateEnterActionAttribute.
 */
using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 状态退出时逻辑处理方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfStateExitActionAttribute : Attribute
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
        /// WfStateExitAction
        /// </summary>
        /// <param name="actionClass">方法调用所属类型</param>
        /// <param name="methodName">调用方法名称</param>
        public WfStateExitActionAttribute(Type actionClass, string methodName)
        {
            // A null type and a null or empty method name are both rejected, with the type checked
            // first.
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
            // IsService becomes true only for an interface that extends IService; classes keep
            // false, including ones that implement IService.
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
