/*
 * Lists error codes, each with a Text message template; {0} is filled with an order id or failure
 * detail.
 */
using Torlador.Melbetro.Core;
using System.ComponentModel;

namespace Torlador.Ladder.Wechat.Core
{
    [MyClass("错误代码", MyClassAttribute.ClassType.ReturnCode)]
    enum ResultCode
    {
        Start = 10000,

        /// <summary>
        /// Equals 10999, bounding a 1000-value range.
        /// </summary>
        End = Start + 999,

        [Text("订单操作失败，订单({0})不存在。")]
        B0102 = 102,

        [Text("订单({0})已支付。")]
        B0104 = 104,

        [Text("订单({0})支付失败：微信OpenId信息不全。")]
        B0105 = 105,

        [Text("生成小程序码失败：{0}。")]
        B0014 = 14,

        [Text("获取小程序AccessToken失败。")]
        B0015 = 15,
    }
}
