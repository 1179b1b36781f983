/*
 * Contract for a message that exposes its content as a JsonObject and carries publish settings: a
 * policy, a cron expression string and description text.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message
{
    public interface IMessageJson : IMessage
    {
        JsonObject MessageBody { get; }

        /// <summary>
        /// 发布策略
        /// </summary>
        MessagePublishPolicy PublishPolicy { get; set; }

        /// <summary>
        /// 持续时负表达式，发布策略为至于时间点有效时需设置此表达式
        /// </summary>
        string CronExpression { get; set; }

        /// <summary>
        /// 说明文字
        /// </summary>
        string Description { get; set; }
    }
}
