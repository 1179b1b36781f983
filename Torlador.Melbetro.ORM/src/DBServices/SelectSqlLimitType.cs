namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 数据库查询语句限制条数的方法
    /// </summary>
    public enum SelectSqlLimitType
    {
        /// <summary>
        /// 使用Select Top限制条数，不可使用offset
        /// </summary>
        TopNoOffset,
        /// <summary>
        /// 使用Select Top限制条数，可使用offset
        /// </summary>
        TopOffset,
        /// <summary>
        /// 后接Limit，不可使用offset
        /// </summary>
        LimitNoOffset,
        /// <summary>
        /// 后接Limit，可使用offset
        /// </summary>
        LimitOffset
    }
}
