/*
 * Lists the channels through which an account can be registered or signed in. Each member carries
 * a Chinese display label through the Text attribute.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Account.Core
{
    public enum ChannelType
    {
        /// <summary>
        /// Default has the value 0, so an unset ChannelType field reads as this member.
        /// </summary>
        [Text("默认通道")]
        Default = 0,
        [Text("手机号注册")]
        PhoneNumber = 1,
        [Text("邮箱注册")]
        Email = 2,
        [Text("微信用户")]
        Wechat = 3,
        [Text("新浪用户")]
        Sina = 4,
        [Text("支付宝用户")]
        Alipay = 5,
        [Text("Facebook用户")]
        Facebook = 6,
        [Text("PayPal用户")]
        PayPal = 7,
        [Text("TikTok用户")]
        TikTok = 8,
        [Text("Google用户")]
        Google = 9,
        [Text("微软用户")]
        Microsoft = 10,
        [Text("X用户")]
        X = 11
    }
}
