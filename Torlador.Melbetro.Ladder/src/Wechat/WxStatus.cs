namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Account status; Normal is zero, so it is also the default value.
    /// </summary>
    public enum WxStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 处于观察期
        /// </summary>
        Observation =1,
        /// <summary>
        /// 被禁止
        /// </summary>
        Forbidden = 2,
    }
}
