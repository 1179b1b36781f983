/*
 * Attribute linking a workflow template type to the class that holds its actions; without an
 * AttributeUsage of its own it may be placed once on any target.
 */
using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// Workflow业务逻辑模板
    /// </summary>
    public class WfTemplateAttribute:Attribute
    {
        /// <summary>
        /// 逻辑涉及的业务数据模型的类型
        /// </summary>
        public Type ModelType { get; set; }

        /// <summary>
        /// Workflow模板类型
        /// </summary>
        public Type WfEntityType { get; private set; }

        /// <summary>
        /// 工作流控制类
        /// </summary>
        public Type ActionClass { get; private set; }

        /// <summary>
        /// 定义一个Workflow业务逻辑模板
        /// </summary>
        /// <param name="entityType">Workflow模板类型</param>
        public WfTemplateAttribute(Type entityType)
        {
            this.WfEntityType = entityType;
            // With one argument, the template type also serves as its own action class.
            this.ActionClass = entityType;
        }
        /// <summary>
        /// Neither argument is null-checked, and ModelType is only set through its setter.
        /// </summary>
        public WfTemplateAttribute(Type entityType,Type actionClass)
        {
            this.WfEntityType = entityType;
            this.ActionClass = actionClass;
        }
    }
}
