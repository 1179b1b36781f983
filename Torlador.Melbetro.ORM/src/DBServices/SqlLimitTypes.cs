namespace Torlador.Melbetro.DBServices;

/// <summary>
/// SQL 截取数据量和数据偏移量支持类型
/// </summary>
public enum SqlLimitTypes
{
    /// <summary>
    /// 使用 Top 语句关键字限定截取顺序的数据量（应用于 Oracle 和 SQLServer）
    /// </summary>
    TopNoOffset = 0,

    /// <summary>
    /// 在 Top 关键字使用基础上增加偏移量的数据截取方式（应用于 SQLServer）
    /// </summary>
    TopOffset = 1,

    /// <summary>
    /// 使用 Limit 关键字限定截取顺序的数据量（应用于 MySQL 和 PostgreSQL）
    /// </summary>
    LimitNoOffset = 2,

    /// <summary>
    /// 在 Limit 关键字使用基础上增加偏移量的数据截取方式（应用于 MySQL 和 PostgreSQL 和 Oracle 12-）
    /// </summary>
    LimitOffset = 3
}
