using System;

namespace Torlador.Melbetro.Workflow
{
    /// <summary>
    /// Workflow事件触发方法定义
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class WfEventMethodAttribute: Attribute
    {
        /// <summary>
        /// 文本描述
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 定义一个Workflow事件消息
        /// </summary>
        /// <param name="text">文本描述</param>
        public WfEventMethodAttribute(string text)
        {
            // The text is stored as given, and null is accepted.
            Text = text;
        }
    }
}
