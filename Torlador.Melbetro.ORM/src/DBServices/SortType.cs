using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 排序类型
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// 降序。
        /// </summary>
        [Value("desc")]
        DESC,
        /// <summary>
        /// 升序。
        /// </summary>
        [Value("asc")]
        ASC,
        // the name the Logger plug-in (016) uses
        Descending = DESC
    }
}
