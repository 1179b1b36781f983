using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS;

/// <summary>
/// Values are distinct powers of two so several app types can be combined into one flags value; a
/// new member must take the next unused bit (1024) or it will overlap an existing type. Unknown
/// stays 0, meaning no type set. The string converter serializes members by name, so renaming one
/// changes the JSON that clients send and receive, while reordering members or leaving gaps between
/// bits is harmless.
/// </summary>
[BitEnum("应用程序类型")]
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ClientAppType
{
    /// <summary>
    /// 未明确类型
    /// </summary>
    [Text("未知")]
    Unknown = 0,

    /// <summary>
    /// 网页应用
    /// </summary>
    [Text("网页程序")]
    Web = 1,
    /// <summary>
    /// SDK形式的应用程序
    /// </summary>
    [Text("SDK应用程序")]
    SDKApp = 2,
    /// <summary>
    /// 安卓App
    /// </summary>
    [Text("安卓App")]
    AndroidApp = 4,
    /// <summary>
    /// 苹果App
    /// </summary>
    [Text("苹果App")]
    IOSApp = 8,
    /// <summary>
    /// 鸿蒙App
    /// </summary>
    [Text("鸿蒙App")]
    HarmonyApp = 16,
    /// <summary>
    /// 微信小程序
    /// </summary>
    [Text("微信小程序")]
    WxApp = 32,
    /// <summary>
    /// 支付宝小程序
    /// </summary>
    [Text("支付宝小程序")]
    AlipayApp = 64,
    /// <summary>
    /// 抖音小程序
    /// </summary>
    [Text("抖音小程序")]
    DouyinApp = 128,

    /// <summary>
    /// paypal用户
    /// </summary>
    [Text("paypal用户")]
    Paypal = 256,

    /// <summary>
    /// 微信公众号
    /// </summary>
    [Text("微信公众号")]
    WxMp = 512,
}


/// <summary>
/// 客户端应用程序
/// </summary>
public interface IClientApp
{
    /// <summary>
    /// 应用私钥
    /// </summary>
    string Key { get; }

    /// <summary>
    /// 商户密钥
    /// </summary>
    string MerchKey { get; }

    /// <summary>
    /// 客户端应用id
    /// </summary>
    string AppId { get; }

    /// <summary>
    /// 客户端应用名称
    /// </summary>
    string AppName { get; }

    /// <summary>
    /// 客户端app类型
    /// </summary>
    ClientAppType AppType { get; }

    /// <summary>
    /// 客户端应用简称
    /// </summary>
    string ShortName { get; }
    /// <summary>
    /// 应用图标
    /// </summary>
    string Logo { get; }

    /// <summary>
    /// 授权级别
    /// </summary>
    ApiAccessLevel AccessLevel { get; }

    /// <summary>
    /// 默认语言
    /// </summary>
    LangCode Lang { get; }

    /// <summary>
    /// 有效期
    /// </summary>
    int ExpireAt { get; }

    /// <summary>
    /// 授权是否已关闭
    /// </summary>
    bool IsClosed { get; }

    /// <summary>
    /// 最后修改时间
    /// </summary>
    long LastUpdateTime { get; set; }

}
