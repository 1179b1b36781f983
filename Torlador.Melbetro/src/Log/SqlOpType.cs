namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// SQL执行日志操作分类
    /// </summary>
    public enum SqlOpType
    {
        /// <summary>
        /// 构建SQL命令
        /// </summary>
        Build = 0,
        /// <summary>
        /// 执行命令
        /// </summary>
        Execute,
        /// <summary>
        /// SQL执行异常
        /// </summary>
        Error
    }
}
