namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 服务端回复消息已经接收成功的消息内容
/// 服务端向客户端发起
/// </summary>
[MessageSchema("MessageReceiptedFromServerMessage", "服务端确认消息已接收成功消息")]
internal interface IMessageReceiptedFromServerMessage : IMessage
{
    /// <summary>
    /// send message id
    /// </summary>
    public string MessageId { get; set; }

    /// <summary>
    /// received message id
    /// </summary>
    public string ReceivedMessageId { get; set; }

    /// <summary>
    /// 接收到的消息类型
    /// </summary>
    public string ReceivedMessageType { get; set; }

    /// <summary>
    /// 时间戳
    /// </summary>
    public long Time { get; set; }

    /// <summary>
    /// 消息文本内容
    /// </summary>
    public string Text { get; set; }
}
