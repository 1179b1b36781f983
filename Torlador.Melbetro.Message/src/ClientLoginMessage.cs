using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message;
/// <summary>
/// 客户端登录消息
/// </summary>
[MessageSchemaBound(typeof(IClientLoginMessage))]
[MyClass("客户端登录消息", MyClassAttribute.ClassType.Message)]
sealed class ClientLoginMessage : IClientLoginMessage
{
    /// <summary>
    /// Takes the host key from the caller, so a login can be sent for a host other than the current
    /// machine.
    /// </summary>
    public ClientLoginMessage(string hostKey)
    {
        Key = System.Guid.NewGuid().ToString();
        this.HostKey = hostKey;
    }

    /// <summary>
    /// 客户端登录消息
    /// </summary>
    public ClientLoginMessage()
    {
        // The parameterless constructor uses the local machine's host key instead.
        Key = System.Guid.NewGuid().ToString();
        HostKey = SysMonitor.GetHostKey();
    }
    /// <summary>
    /// 消息唯一标识
    /// </summary>
    public string Key { get; private set; } = "";

    /// <summary>
    /// hostkey(同客户端程序主机的hostkey）
    /// </summary>
    public string HostKey { get; private set; } = "";

    /// <summary>
    /// 客户端维持连接策略
    /// </summary>
    public HostKeepAliveType KeepAlive { get; set; }

    /// <summary>
    /// 回执
    /// </summary>
    public bool DefaultReceipt { get; set; } = true;

    /// <summary>
    /// 客户端程序标识
    /// </summary>
    public string ClientProgram { get; set; } = "";

    /// <summary>
    /// 授权码
    /// </summary>
    public string AuthorizationCode { get; set; } = "";

    /// <summary>
    /// 客户端消息通道
    /// </summary>
    public string ChannelNameInClient { get; set; } = "";

    /// <summary>
    /// 消息文本
    /// </summary>
    public string Text { get; set; } = "";

    public string GetText()
    {
        // AuthorizationCode is left out of the text, so the log line does not show the credential.
        return $"客户端主机登录，主机：{HostKey} ，通道：{ChannelNameInClient} 说明：{Text}";
    }
}
