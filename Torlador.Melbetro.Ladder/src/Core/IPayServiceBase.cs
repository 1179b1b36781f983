/*
 * Lists payment channels with Chinese display descriptions, plus a base contract that reports
 * which channel a service handles.
 */
using System.ComponentModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder.Wechat;

namespace Torlador.Melbetro.Ladder.Core
{
    /// <summary>
    /// Values start at 1, so default(PayChannelType) is 0, which matches no member.
    /// </summary>
    public enum PayChannelType
    {
        [Description("余额支付")]
        Credit = 1,
        [Description("微信支付")]
        Wechat = 2,
        [Description("支付宝")]
        Alipay = 3,
        [Description("银联")]
        ChinaUnion = 4,
        [Description("现金")]
        Cash = 5,
        [Description("电子转账")]
        EFT = 6,
    }
    public interface IPayServiceBase : IService
    {
        PayChannelType PayChannel { get; }
    }
}
