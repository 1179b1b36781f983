/*
 * Reports whether handling of another message, identified by its key, succeeded, with a free text.
 * Receipts are off by default, and its text is a fixed label.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message.Messages;

/// <summary>
/// 消息处理结果消息
/// </summary>
[MyClass("消息处理结果消息", MyClassAttribute.ClassType.Message)]
public sealed class MessageHandleResultMessage : MessageBase
{
    public override bool DefaultReceipt { get; set; } = false;

    /// <summary>
    /// 执行结果
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// 为消息键的消息
    /// </summary>
    public string ForMessageKey { get; set; } = "";

    public string Message { get; set; } = "";


    public MessageHandleResultMessage()
    {

    }

    public override string GetText()
    {
        return "消息处理结果";
    }
}
