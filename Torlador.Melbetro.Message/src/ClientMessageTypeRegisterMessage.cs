using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Message;

/// <summary>
/// 客户端消息类型(/消息数据模式）注册消息
/// </summary>
[MessageSchemaBound(typeof(IMessageSchema))]
[MyClass("客户端消息类型注册消息", MyClassAttribute.ClassType.Message)]
class ClientMessageTypeRegisterMessage : IClientMessageTypeRegister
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
    /// (消息类型，消息数据模式)标识key
    /// </summary>
    public string SchemaKey { get; set; } = "";

    /// <summary>
    /// (消息类型，消息数据模式)版本号（符合x.x.x格式），不同版本应给出兼容说明（在说明字段里描述）,不能随意修改已经存在Key,Version对应的版本内容）
    /// </summary>
    public string Version { get; set; } = "";

    /// <summary>
    /// (消息类型，消息数据模式)描述(客户端应在此描述清楚版本变化及兼容内容）
    /// </summary>
    public string Description { get; set; } = "";

    /// <summary>
    /// json Schema(编辑器或规格工具生成）  
    /// Json数据模式/样本数据
    /// </summary>
    public string JsonSchema { get; set; } = "";

    /// <summary>
    /// Every instance gets a new GUID key, so registering the same schema twice produces two
    /// distinct messages.
    /// </summary>
    public ClientMessageTypeRegisterMessage()
    {
        Key = System.Guid.NewGuid().ToString();
        HostKey = SysMonitor.GetHostKey();
    }

    /// <summary>
    /// Always returns empty text, so log output shows nothing for this message.
    /// </summary>
    public string GetText()
    {
        return "";
    }
}
