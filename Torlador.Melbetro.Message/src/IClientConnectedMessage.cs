namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端从服务端的已经连接上的会话的消息
/// </summary>
[MessageSchema("ClientConnectedMessage", "客户端已链接消息")]
internal interface IClientConnectedMessage : IMessage
{
    /// <summary>
    /// 通道在客户端的名称
    /// </summary>
    public string ChannelNameInClient { get; set; }

    /// <summary>
    /// 通道在服务端的名称
    /// </summary>
    public string ChannelNameInServer { get; set; }

    /// <summary>
    /// 时间戳
    /// </summary>
    public long Time { get; }

    /// <summary>
    /// 消息文本内容
    /// </summary>
    public string Text { get; set; }
}
