using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using System;
using System.Xml.Serialization;

namespace Torlador.Melbetro.Workflow.Attributes
{
    /// <summary>
    /// 工作流Action类
    /// </summary>
    public class WfActionClassAttribute : Attribute
    {
        /// <summary>
        /// 进入的动作
        /// </summary>
        public string EnterAction { get; set; }
        /// <summary>
        /// 退出时的动作
        /// </summary>
        public string ExitAction { get; set; }
    }
}
