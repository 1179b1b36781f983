/*
 * Attribute, allowed several times on one method, naming a method to run after a workflow node
 * finishes, optionally together with the type that owns it. Both constructors reject missing
 * input, and with the single-argument form ServiceType stays null unless it is set through its
 * public setter.
 */
using System;

using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 后置业务逻辑处理方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class AfterActionAttribute:Attribute
    {
        /// <summary>
        /// 调用所属类型
        /// </summary>
        public Type ServiceType { get; set; }

        /// <summary>
        /// 调用方法名称
        /// </summary>
        public string MethodName { get; private set; }


        /// <summary>
        /// 定义当前方法为Workflow节点执行完成后执行的业务逻辑方法
        /// </summary>
        /// <param name="methodName">调用方法名称</param>
        public AfterActionAttribute(string methodName)
        {
            // An empty name is rejected the same way as null, with ArgumentNullException in both
            // cases.
            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }

            this.MethodName = methodName;
        }

        /// <summary>
        /// 定义当前方法为Workflow节点执行完成后执行的业务逻辑方法
        /// </summary>
        /// <param name="serviceType">调用所属类型</param>
        /// <param name="methodName">调用方法名称</param>
        public AfterActionAttribute(Type serviceType, string methodName)
        {
            // The type is checked before the method name, so when both are missing the error names
            // serviceType.
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }

            this.ServiceType = serviceType;
            this.MethodName = methodName;
        }
    }
}
