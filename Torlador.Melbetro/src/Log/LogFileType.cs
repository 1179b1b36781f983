namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 日志文件类型
    /// </summary>
    public enum LogFileType
    {
        /// <summary>
        /// XML格式
        /// </summary>
        Xml = 0,
        /// <summary>
        /// 文本格式
        /// </summary>
        Txt = 1
    }
}
