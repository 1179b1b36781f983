namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 发布消息的消息，由客户端向服务端发布消息类型
/// </summary>
[MessageSchema("ClientPublisherRegisterMessage", "发布者注册消息")]
internal interface IClientPublisherRegisterMessage : IMessage
{
    /// <summary>
    /// 消息范式标识
    /// </summary>
    public string MessageSchemaKey { get; set; }

    /// <summary>
    /// 消息发布描述
    /// </summary>
    public string Description { get; set; }
}
