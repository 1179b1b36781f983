/*
 * Maps stored status values 0, 1 and 2 to normal, observation and forbidden.
 */
namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// 微信支付状态
    /// 集合|0正常|1观察中|2已禁止
    /// </summary>
    public enum WxStatus
    {
        Normal = 0,

        Observation = 1,

        Forbidden = 2
    }
}
