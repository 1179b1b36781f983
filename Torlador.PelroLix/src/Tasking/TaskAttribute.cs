using System;

namespace Torlador.PelroLix.Tasking
{
    /// <summary>
    /// 任务业务逻辑处理类型特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskAttribute : Attribute
    {
        /// <summary>
        /// 任务键值（任务名称）
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 构造任务元数据属性
        /// </summary>
        /// <param name="name">业务逻辑处理的唯一标示名称</param>
        public TaskAttribute(string name, TaskAction actions = TaskAction.Create)
        {
            // Only the name is kept; the actions argument is accepted but never stored, so it has
            // no effect on the attribute.
            this.Name = name;
        }
    }
}
