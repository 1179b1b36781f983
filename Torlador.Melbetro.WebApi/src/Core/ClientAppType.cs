using Torlador.Melbetro.Core;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 应用程序类型
    /// </summary>
    [BitEnum("应用程序类型")]
    [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum ClientAppType
	{
		/// <summary>
		/// Values are single bits (0x1 through 0x200), so several app types can be combined in one
		/// value; Unknown is zero and has no bit.
		/// </summary>
		[Text("未知", LangCode.zh_CN)]
		Unknown = 0x0,
		/// <summary>
		/// WEB程序
		/// </summary>
		[Text("网页程序", LangCode.zh_CN)]
		Web = 0x1,
		/// <summary>
		/// SDK客户应用程序
		/// </summary>
		[Text("SDK应用程序", LangCode.zh_CN)]
		SDKApp = 0x02,
		/// <summary>
		/// 安卓App
		/// </summary>
		[Text("安卓App", LangCode.zh_CN)]
		AndroidApp = 0x04,
		/// <summary>
		/// 苹果Ios App
		/// </summary>
		[Text("苹果App", LangCode.zh_CN)]
		IOSApp = 0x08,
		/// <summary>
		/// 鸿蒙App
		/// </summary>
		[Text("鸿蒙App", LangCode.zh_CN)]
		HarmonyApp = 0x10,
		/// <summary>
		/// 微信小程序
		/// </summary>
		[Text("微信小程序", LangCode.zh_CN)]
		WxApp = 0x20,
		/// <summary>
		/// 阿里支付宝小程序
		/// </summary>
		[Text("支付宝小程序", LangCode.zh_CN)]
		AlipayApp = 0x40,
		/// <summary>
		/// 抖音小程序
		/// </summary>
		[Text("抖音小程序", LangCode.zh_CN)]
		DouyinApp = 0x80,
        /// <summary>
        /// paypal用户
        /// </summary>
        [Text("paypal用户", LangCode.zh_CN)]
        Paypal = 0x100,
        /// <summary>
        /// 微信公众号
        /// </summary>
        [Text("微信公众号", LangCode.zh_CN)]
        WxMp = 0x200

	}
}
