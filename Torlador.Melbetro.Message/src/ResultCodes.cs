namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

/// <summary>
/// 结果代码信息
/// 500-600
/// </summary>
internal enum ResultCodes
{
    /// <summary>
    /// 服务端监听端口发生异常
    /// </summary>
    [TextAttribute("服务端监听端口发生异常|{0}", LangCode.zh_CN)]
    S500 = 500,

    /// <summary>
    /// 服务端接受客户端消息失败
    /// </summary>
    [TextAttribute("接受客户端消息失败|{0}", LangCode.zh_CN)]
    S507 = 507,

    /// <summary>
    /// 客户端链接服务端失败
    /// </summary>
    [TextAttribute("客户端链接服务端失败|{0}", LangCode.zh_CN)]
    S508 = 508,

    /// <summary>
    /// 客户端消息处理失败
    /// </summary>
    [TextAttribute("客户端消息处理失败|{0}", LangCode.zh_CN)]
    S509 = 509,

    /// <summary>
    /// 客户端链接服务端失败
    /// </summary>
    [TextAttribute("客户端链接服务端失败|{0}", LangCode.zh_CN)]
    S514 = 514,

    /// <summary>
    /// 客户端接受服务端消息失败
    /// </summary>
    [TextAttribute("客户端接受服务端消息失败|{0}", LangCode.zh_CN)]
    S515 = 515,

    /// <summary>
    /// 客户端处理服务端消息发生异常
    /// </summary>
    [TextAttribute("客户端处理服务端消息发生异常|{0}", LangCode.zh_CN)]
    S516 = 516,

    /// <summary>
    /// 客户端登录结果
    /// </summary>
    [TextAttribute("客户端登录结果|{0},Host Key:{1}", LangCode.zh_CN)]
    ClientLoginResuleMessage = 517,

    /// <summary>
    /// 处理客户端登录消息
    /// </summary>
    [TextAttribute("处理客户端登录消息|{0}", LangCode.zh_CN)]
    ClientLoginMessage = 518,

    /// <summary>
    /// 服务端开始接收消息发送异常
    /// </summary>
    [TextAttribute("服务端开始接收消息发送异常|{0}", LangCode.zh_CN)]
    StartReceiveMessageError = 519,

    /// <summary>
    /// Http消息客户端连接失败
    /// </summary>
    [TextAttribute("Http消息客户端连接失败|服务端返回：{0}", LangCode.zh_CN)]
    HttpClientConnectedFailed = 520,

    /// <summary>
    /// Http消息客户端登录失败
    /// </summary>
    [TextAttribute("Http消息客户端登录失败|服务端返回:{0}", LangCode.zh_CN)]
    HttpClientLoginFailed = 521,

    /// <summary>
    /// 消息发布客户端主机不存在
    /// </summary>
    [TextAttribute("客户端主机不存在|未找到客户端主机，HostKey:{0}", LangCode.zh_CN)]
    HostNotFound = 522,

    /// <summary>
    /// 发布消息
    /// </summary>
    [TextAttribute("发布消息|【发布策略{0}】，订阅者共{1}（失败：{2}）,消息唯一标识:{3}，消息类型{4}，来自：{5}", LangCode.zh_CN)]
    PublishMessage = 523,

    /// <summary>
    /// 发布消息失败|未找到订阅通道
    /// </summary>
    [TextAttribute("发布消息失败|未找到订阅通道({0})，消息类型:{1}", LangCode.zh_CN)]
    PublishMessageNotFoundChannel = 524,

    /// <summary>
    /// 客户端消息处理失败
    /// </summary>
    [TextAttribute("客户端消息处理失败|{0}\r\n消息类型:{1}", LangCode.zh_CN)]
    MessageHandleFailedInClient = 525,

    /// <summary>
    /// 服务端消息处理失败
    /// </summary>
    [TextAttribute("服务端消息处理失败|{0}\r\n消息类型:{1}", LangCode.zh_CN)]
    MessageHandleFailedInServer = 526
}
