using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Message;

/// <summary>
/// 客户端登录结果消息
/// </summary>
[MessageSchemaBound(typeof(IClientLoginResultMessage))]
[MyClass("客户端登录结果消息", MyClassAttribute.ClassType.Message)]
public class ClientLoginResultMessage : IClientLoginResultMessage
{
    /// <summary>
    /// 消息唯一标识
    /// </summary>
    public string Key { get; private set; } = "";

    /// <summary>
    /// 消息发送方hostkey
    /// </summary>
    public string HostKey { get; private set; } = "";

    /// <summary>
    /// 回执
    /// </summary>
    public bool DefaultReceipt { get; set; }

    /// <summary>
    /// The parameterless constructor keeps the defaults, so LoginSuccess is false and
    /// HeartingInterval is 300.
    /// </summary>
    public ClientLoginResultMessage()
    {
        Key = System.Guid.NewGuid().ToString();
        HostKey = SysMonitor.GetHostKey();
    }

    /// <summary>
    /// 客户端登录结果消息
    /// </summary>
    /// <param name="clientHostKey">客户端hostkey</param>
    /// <param name="loginSuccess">登录是否成功</param>
    /// <param name="heartingInterval">心跳时间间隔</param>
    public ClientLoginResultMessage(string clientHostKey, bool loginSuccess, int heartingInterval)
    {
        // HostKey is the sender, which is the local machine. ClientHostKey names the client the
        // result is about.
        Key = System.Guid.NewGuid().ToString();
        HostKey = SysMonitor.GetHostKey();

        ClientHostKey = clientHostKey;
        LoginSuccess = loginSuccess;
        HeartingInterval = heartingInterval;
    }

    /// <summary>
    /// 登录是否成功
    /// </summary>
    public bool LoginSuccess { get; set; }

    /// <summary>
    /// 客户端host key
    /// </summary>
    public string ClientHostKey { get; set; } = "";

    /// <summary>
    /// 心跳时间间隔
    /// </summary>
    public int HeartingInterval { get; set; } = 300;

    /// <summary>
    /// 消息发布者数量
    /// </summary>
    public int PublishersCount { get; set; }

    /// <summary>
    /// 消息订阅者数量
    /// </summary>
    public int SubscribersCount { get; set; }

    public string GetText()
    {
        return $"登录{(LoginSuccess ? "成功" : "失败")},客户端(HostKey:{ClientHostKey}),发布者数量：{PublishersCount},订阅者数量:{SubscribersCount}";
    }
}
