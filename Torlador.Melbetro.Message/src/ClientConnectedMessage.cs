using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Message;

/// <summary>
/// 客户端已链接消息
/// </summary>
[MessageSchemaBound(typeof(IClientConnectedMessage))]
[MyClass("客户端已链接消息", MyClassAttribute.ClassType.Message)]
sealed class ClientConnectedMessage : IClientConnectedMessage
{
    /// <summary>
    /// 消息唯一标识
    /// </summary>
    public string Key { get; private set; } = "";

    /// <summary>
    /// hostkey(同客户端程序主机的hostkey）
    /// </summary>
    public string HostKey { get; private set; } = "";

    /// <summary>
    /// 回执
    /// </summary>
    public bool DefaultReceipt { get; set; } = true;

    /// <summary>
    /// 客户端消息通道
    /// </summary>
    public string ChannelNameInClient { get; set; } = "";

    /// <summary>
    /// 服务器端消息通道(与客户端通道名相同时，服务器端可不必提供）
    /// </summary>
    public string ChannelNameInServer { get; set; } = "";

    /// <summary>
    /// 消息时间
    /// </summary>
    public long Time { get; private set; } = DateTime.Now.ToLongTimeStamp();

    /// <summary>
    /// 消息文本
    /// </summary>
    public string Text { get; set; } = "";

    /// <summary>
    /// Each instance gets a new GUID as its key, and its HostKey is taken from the current machine.
    /// </summary>
    public ClientConnectedMessage()
    {
        Key = System.Guid.NewGuid().ToString();
        HostKey = SysMonitor.GetHostKey();
    }

    /// <summary>
    /// 取得消息文本，不用于应用
    /// </summary>
    /// <returns></returns>
    public string GetText()
    {
        // This returns only Text; the channel names and HostKey are not included.
        return this.Text;
    }
}
