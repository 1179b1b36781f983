/*
 * Workflow message whose receipt flag is a plain settable property and whose GetText always
 * returns the same fixed string.
 */
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Workflow.Messages
{
    /// <summary>
    /// 工作流消息
    /// </summary>
    public class WorkflowMessage : BaseMessage
    {
        /// <summary>
        /// 默认收执模式
        /// </summary>
        public override bool DefaultReceipt { get; set; }

        public override string GetText()
        {
            return "not set ";
        }
    }
}
