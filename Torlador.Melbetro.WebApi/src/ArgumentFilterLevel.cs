namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 参数过滤强度
    /// </summary>
    public enum ArgumentFilterLevel : int
    {
        /// <summary>
        /// No filtering is applied; the other members each name one injection kind to filter.
        /// </summary>
        None = 0,
        /// <summary>
        /// SQL注入
        /// </summary>
        Sql = 1,
        /// <summary>
        /// JS注入
        /// </summary>
        Javascript = 2,
        /// <summary>
        /// SHELL
        /// </summary>
        Shell = 3,
        /// <summary>
        /// bat
        /// </summary>
        Bat = 4,
        /// <summary>
        /// Visual Basic
        /// </summary>
        VB = 5,
        /// <summary>
        /// Python
        /// </summary>
        Python = 6
    }
}
