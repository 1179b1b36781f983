using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// Join类型
    /// </summary>
    public enum JoinType
    {
        #region 已使用
        /// <summary>
        /// 左连接
        /// </summary>
        [Value("left")]
        Left,
        /// <summary>
        /// 右连接
        /// </summary>
        [Value("right")]
        Right,
        /// <summary>
        /// 全连接
        /// </summary>
        [Value("full")]
        Full,
        #endregion
        /// <summary>
        /// 内连接
        /// </summary>
        [Value("inner")]
        Inner
    }
}
