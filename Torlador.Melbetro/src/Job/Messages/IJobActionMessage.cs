/*
 * Defines a job action message with a job key, an action type and text, bound to a message schema.
 */
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Job.Messages
{
    [MessageSchema("ApiHostNodeMessage", "任务活动消息结构")]
    public interface IJobActionMessage : IMessage
    {
        string JobKey { get; set; }
        JobActionType Action { get; set; }
        string Text { get; set; }
    }
}
