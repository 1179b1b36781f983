namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 服务端向客户端发布消息的处理结果
/// </summary>
[MessageSchema("MessageHandleResultMessage", "消息处理结果消息")]
internal interface IMessageHandleResultMessage : IMessage
{
    /// <summary>
    /// 处理的消息key
    /// </summary>
    public string ForMessageKey { get; set; }

    /// <summary>
    /// 是否成功
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// 消息
    /// </summary>
    public string Message { get; set; }
}
