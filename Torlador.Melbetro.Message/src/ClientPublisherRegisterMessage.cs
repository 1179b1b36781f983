/*
 * Announces the local host as a publisher of one message schema. Each instance gets a fresh GUID
 * key and the local host key when it is constructed. The caller then fills in MessageSchemaKey and
 * Description before sending, and GetText builds a short log line from the schema key.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Message;

/// <summary>
/// 客户端发布者注册消息
/// </summary>
[MessageSchemaBound(typeof(IClientPublisherRegisterMessage))]
[MyClass("发布者注册消息", MyClassAttribute.ClassType.Message)]
sealed class ClientPublisherRegisterMessage : IClientPublisherRegisterMessage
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
    public bool DefaultReceipt { get; set; }

    /// <summary>
    /// 客户端发布者注册消息
    /// </summary>
    public ClientPublisherRegisterMessage()
    {
        // A new GUID is made for every instance, so two registrations for the same schema still
        // carry different keys.
        Key = System.Guid.NewGuid().ToString();
        HostKey = SysMonitor.GetHostKey();
    }

    /// <summary>
    /// 消息Schema Key
    /// </summary>
    public string MessageSchemaKey { get; set; } = "";

    public string Description { get; set; } = "";

    public string GetText()
    {
        return "消息" + MessageSchemaKey + "发布注册";
    }
}
