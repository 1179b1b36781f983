namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端订阅的消息类型注册消息，此消息由客户端发起
/// </summary>
[MessageSchema("MessageSchema", "消息结构")]
internal interface IClientMessageTypeRegister : IMessage
{
    /// <summary>
    /// 消息结构标识Key
    /// </summary>
    public string SchemaKey { get; set; }

    /// <summary>
    /// 消息结构版本
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// 消息结构描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 消息结构的json schema
    /// </summary>
    public string JsonSchema { get; set; }
}
