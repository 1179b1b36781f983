namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端向服务端发起发送消息的消息
/// </summary>
[MessageSchema("ClientPublishMessageRequestMessage", "客户端请求发布消息的消息")]
internal interface IClientPublishMessageRequestMessage : IMessage
{
    /// <summary>
    /// 定时cron表达式
    /// </summary>
    public string CronExpression { get; set; }

    /// <summary>
    /// 消息实体
    /// </summary>
    public string MessageEntity { get; set; }

    /// <summary>
    /// 消息类型
    /// </summary>
    public string MessageType { get; set; }

    /// <summary>
    /// 消息结构Key
    /// </summary>
    public string SchemaKey { get; set; }

    /// <summary>
    /// 发布策略
    /// </summary>
    public MessagePublishPolicy PublishPolicy { get; set; }
}
