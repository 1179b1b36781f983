namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 删除语句限制条数类型
    /// </summary>
    public enum DeleteSqlLimitType
    {
        /// <summary>
        /// SQL Server （2000，2005，2008）,Access使用
        /// </summary>
        Top,
        /// <summary>
        /// MySQL 使用
        /// </summary>
        Limit
    }
}
