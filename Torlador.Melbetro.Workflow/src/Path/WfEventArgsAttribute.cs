using System;

namespace Torlador.Melbetro.Workflow.Path
{
    /// <summary>
    /// 工作流处理程序产生的路径属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
    public class WfEventArgsAttribute : Attribute
    {
        /// <summary>
        /// 路径名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 路径编码
        /// </summary>
        public string PathCode { get; private set; }

        /// <summary>
        /// 工作流处理程序产生的路径属性
        /// </summary>
        /// <param name="name">路径名称</param>
        /// <param name="pathCode">路径编码</param>
        public WfEventArgsAttribute(string name, string pathCode)
        {
            // Both values are stored as given, without checks. Only one attribute is allowed per
            // class.
            Name = name;
            PathCode = pathCode;
        }
    }
}
