namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 视频文件后缀格式
    /// </summary>
    public enum VideoFileType
    {
        /// <summary>
        /// 所有类型
        /// </summary>
        all=0,
        /// <summary>
        /// 其他
        /// </summary>
        other =1
    }
}
