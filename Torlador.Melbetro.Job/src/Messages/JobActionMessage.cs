using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Job.Messages
{
    /// <summary>
    /// 任务活动消息：管理端通知任务主机对指定任务执行动作（加载、卸载、立即执行）
    /// </summary>
    [MessageSchemaBound(typeof(IJobActionMessage))]
    public class JobActionMessage : SubscribeMessage, IJobActionMessage
    {
        public override bool DefaultReceipt { get; set; }
        /// <summary>
        /// 任务唯一键
        /// </summary>
        public string JobKey { get; set; } = "";
        /// <summary>
        /// 动作
        /// </summary>
        public JobActionType Action { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Text { get; set; } = "";

        public override string GetText()
        {
            return $"{Action}:{JobKey} {Text}";
        }
    }
}
