namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// SQL防注入处理级别
    /// </summary>
    public enum ValueFilterLevel
    {
        /// <summary>
        /// 无处理
        /// </summary>
        None =0,
        /// <summary>
        /// SQL脚本
        /// </summary>
        Sql = 1,
        /// <summary>
        /// Javascript脚本
        /// </summary>
        Javascript = 2,
        /// <summary>
        /// Shell脚本
        /// </summary>
        Shell = 3,
        /// <summary>
        /// BAT脚本
        /// </summary>
        Bat = 4,
        /// <summary>
        /// VisualBasic脚本
        /// </summary>
        VB =5,
        /// <summary>
        /// Python脚本
        /// </summary>
        Python = 6,
        // the name the Admin plug-in (011) gives its keyword arguments (they go into SQL conditions)
        Strict = Sql
    }
}
