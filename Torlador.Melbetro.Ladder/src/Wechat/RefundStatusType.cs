/*
 * Refund progress, where None is the zero default.
 */
namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// 退款状态
    /// </summary>
    public enum RefundStatusType
    {
        None =0,
        Submit = 1,
        Success =2
    }
}
