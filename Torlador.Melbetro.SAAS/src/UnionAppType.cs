/*
 * Classifies app kinds with one distinct bit per member and Unknown as zero, so kinds can be
 * joined by bitwise OR: Web | WxApp is 0b0010_0001, which is 33. JsonStringEnumConverter writes
 * single members by name.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 应用类型
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum UnionAppType
    {
        [Text("未知", LangCode.zh_CN)]
        Unknown = 0b0000_0000,
        [Text("网页程序", LangCode.zh_CN)]
        Web = 0b0000_0001,
        [Text("SDK应用程序", LangCode.zh_CN)]
        SDKApp = 0b0000_0010,

        [Text("安卓App", LangCode.zh_CN)]
        AndroidApp = 0b0000_0100,
        [Text("苹果App", LangCode.zh_CN)]
        IOSApp = 0b0000_1000,
        [Text("鸿蒙App", LangCode.zh_CN)]
        HarmonyApp = 0b0001_0000,

        [Text("微信小程序", LangCode.zh_CN)]
        WxApp = 0b0010_0000,
        [Text("支付宝小程序", LangCode.zh_CN)]
        AlipayApp = 0b0100_0000,
        [Text("抖音小程序", LangCode.zh_CN)]
        DouyinApp =0b1000_0000,

        /// <summary>
        /// Paypal and WxMp use bits 8 and 9, values 256 and 512, so the full set of kinds no longer
        /// fits in one byte.
        /// </summary>
        [Text("paypal用户", LangCode.zh_CN)]
        Paypal = 0b0001_0000_0000,

        [Text("微信公众号", LangCode.zh_CN)]
        WxMp = 0b0010_0000_0000,
    }
}
