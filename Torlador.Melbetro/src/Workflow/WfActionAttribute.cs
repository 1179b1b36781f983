using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// Workflow节点类的业务逻辑方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class WfActionAttribute : Attribute
    {
        /// <summary>
        /// 调用方法传参类型
        /// </summary>
        public Type ModelType { get; set; }

        /// <summary>
        /// 定义当前方法为节点业务逻辑方法
        /// </summary>
        /// <param name="type">调用方法传参类型</param>
        public WfActionAttribute(Type type)
        {
            ModelType = type;
        }

        /// <summary>
        /// 定义当前方法为节点业务逻辑方法
        /// </summary>
        public WfActionAttribute()
        {
            // With no type given, the model type is object.
            ModelType = typeof(object);
        }
    }
}
