using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// Workflow节点之间的路径描述
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class WfEnumPathAttribute: Attribute
    {
        /// <summary>
        /// 路径文本
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 指向节点
        /// </summary>
        public int TargetEnum { get; protected set; }

        /// <summary>
        /// 访问路径的动作编码，[StateActionManager]类型的属性所对应字符串必须在[ActionStatePaths]中定义，否则会触发异常
        /// </summary>
        public string ActionCode { get; private set; }

        /// <summary>
        /// 定义一段Workflow路径
        /// </summary>
        /// <param name="name">文本描述信息</param>
        /// <param name="target">目标节点值</param>
        /// <param name="actionCode">动作编码</param>
        public WfEnumPathAttribute(string name,int target,string actionCode)
        {
            // No argument is checked, so name and actionCode may be null. One field may declare
            // several paths.
            Name = name;
            this.TargetEnum = target;
            this.ActionCode = actionCode;
        }
    }
}
