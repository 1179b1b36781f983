using Torlador.Melbetro.Attributes;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// 应用程序类型
    /// </summary>
    [BitEnum( "应用程序类型" )]
    [JsonConverter( typeof( JsonStringEnumConverter ) )]
    public enum UnionAppType
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Text( "未知" )]
        Unknown = 0,

        /// <summary>
        /// 网页程序
        /// </summary>
        [Text( "网页程序" )]
        Web = 1,

        /// <summary>
        /// SDK应用程序
        /// </summary>
        [Text( "SDK应用程序" )]
        SDKApp = 2,

        /// <summary>
        /// 安卓App
        /// </summary>
        [Text( "安卓App" )]
        AndroidApp = 4,

        /// <summary>
        /// 苹果App
        /// </summary>
        [Text( "苹果App" )]
        IOSApp = 8,

        /// <summary>
        /// 鸿蒙Harmony
        /// </summary>
        [Text( "鸿蒙App" )]
        HarmonyApp = 16,

        /// <summary>
        /// 微信小程序
        /// </summary>
        [Text( "微信小程序" )]
        WxApp = 32,

        /// <summary>
        /// 支付宝小程序
        /// </summary>
        [Text( "支付宝小程序" )]
        AlipayApp = 64,

        /// <summary>
        /// 抖音小程序
        /// </summary>
        [Text( "抖音小程序" )]
        DouyinApp = 128,

        /// <summary>
        /// Paypal用户
        /// </summary>
        [Text( "paypal用户" )]
        Paypal = 256,

        /// <summary>
        /// 微信公众号
        /// </summary>
        [Text( "微信公众号" )]
        WxMp = 512
    }
}
