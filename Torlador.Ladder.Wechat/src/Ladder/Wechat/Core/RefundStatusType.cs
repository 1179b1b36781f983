namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// 退款状态
    /// 集合|提交|退款成功
    /// </summary>
    public enum RefundStatusType
    {
        /// <summary>
        /// 未退款
        /// </summary>
        None = 0,

        /// <summary>
        /// 退款提交
        /// </summary>
        Submit,

        /// <summary>
        /// 退款成功
        /// </summary>
        Success
    }
}
