using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// 状态类型解析类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public abstract class WfStateInterpreterAttribute : Attribute
    {
        /// <summary>
        /// 解析器名称
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// 状态类型解析类
        /// </summary>
        protected WfStateInterpreterAttribute()
        {
        }

        /// <summary>
        /// 获取状态定义解析器
        /// </summary>
        /// <param name="entityType">Workflow模板类型</param>
        /// <returns>状态定义解析器</returns>
        public abstract IWfStateInterpreter GetStateInterpreter(Type entityType);
    }
}
