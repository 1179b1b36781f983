namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端向服务端发起订阅消息的消息
/// </summary>
[MessageSchema("ClientSubscribeMessageMessage", "订阅消息的消息")]
internal interface IClientSubscribeMessageMessage : IMessage
{
    /// <summary>
    /// 消息通道名称
    /// </summary>
    public string ChannelName { get; set; }

    /// <summary>
    /// 描述说明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 消息处理函数类型，含命名空间
    /// </summary>
    public string HandlerType { get; set; }

    /// <summary>
    /// 消息类型名，含命名空间
    /// </summary>
    public string MessageTypeName { get; set; }
}
