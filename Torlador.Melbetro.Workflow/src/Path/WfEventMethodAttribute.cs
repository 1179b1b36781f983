using System;
using Torlador.Melbetro.Workflow.Action;

namespace Torlador.Melbetro.Workflow.Path
{
    /// <summary>
    /// 工作流处理程序路径配置
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple =true)]
    public class WfEventMethodAttribute : WfActionAttribute
    {
        /// <summary>
        /// 路径名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 路径编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 路径编码组成
        /// </summary>
        public string PathCode { get; private set; }

        /// <summary>
        /// 路径参数类型
        /// </summary>
        public Type ArgsType { get; private set; }

        /// <summary>
        /// 工作流处理过程选项
        /// </summary>
        /// <param name="pathCode">路径编码</param>
        /// <param name="modelType">当前所属类型</param>
        /// <param name="argsType">参数类型</param>
        public WfEventMethodAttribute(string pathCode,Type modelType, Type argsType = null)
           : this("__unnamed","",pathCode, modelType, argsType)
        { }

        /// <summary>
        /// 工作流处理程序路径属性
        /// </summary>
        /// <param name="source">源状态名称</param>
        /// <param name="target">目标状态名称</param>
        /// <param name="modelType">当前所属类型</param>
        /// <param name="argsType">参数类型</param>
        public WfEventMethodAttribute(string source, string target,Type modelType, Type argsType = null)
            : this("__unnamed", source+"-"+target, source + "-" + target, modelType, argsType)
        { }

        /// <summary>
        /// 工作流处理程序路径属性
        /// </summary>
        /// <param name="name">路径名称</param>
        /// <param name="code">操作编码</param>
        /// <param name="source">源状态名称</param>
        /// <param name="target">目标状态名称</param>
        /// <param name="modelType">类型</param>
        /// <param name="argsType">参数类型</param>
        public WfEventMethodAttribute(string name, string code, string source, string target,Type modelType, Type argsType = null)
            : this(name, code, source + "-" + target, modelType, argsType)
        { }

        /// <summary>
        /// 工作流处理程序路径属性
        /// </summary>
        /// <param name="name">路径名称</param>
        /// <param name="code">路径编码</param>
        /// <param name="pathCode">当前所属路径名称</param>
        /// <param name="modelType">当前所属类型</param>
        /// <param name="argsType">参数类型</param>
        public WfEventMethodAttribute(string name, string code, string pathCode,Type modelType, Type argsType = null)
            :base(modelType)
        {
            // modelType goes to the base action attribute. argsType may be null when the path
            // takes no arguments.
            Name = name;
            Code = code;
            PathCode = pathCode;
            ArgsType = argsType;
        }
    }
}
