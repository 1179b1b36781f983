namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 字符串格式装换类型
    /// </summary>
    public enum StringFormatType
    {
        /// <summary>
        /// 不装换
        /// </summary>
        [System.ComponentModel.Description("无")]
        None = 0,
        /// <summary>
        /// 全部转换为小写
        /// </summary>
        [System.ComponentModel.Description("小写")]
        Lower = 1,
        /// <summary>
        /// 所有字母都转换为大写
        /// </summary>
        [System.ComponentModel.Description("大写")]
        Upper = 2,
        /// <summary>
        /// 首字母转换为小写
        /// </summary>
        [System.ComponentModel.Description("首字母小写")]
        FirstLower = 3,
        /// <summary>
        /// 首个字母大写
        /// </summary>
        [System.ComponentModel.Description("首字母大写")]
        FirstUpper = 4,
        /// <summary>
        /// 移除下划线且首字母小写
        /// </summary>
        [System.ComponentModel.Description("移除下划线且首字母小写")]
        RemoveLineAndFirstLower=5,
        /// <summary>
        /// 移除下划线且首字母大写
        /// </summary>
        [System.ComponentModel.Description("移除下划线且首字母大写")]
        RemoveLineAndFirstUpper = 6,
        // the name the ClientLogger plug-in's (012) models use for plain text (no conversion)
        Text = None,
        // the name the Admin plug-in (011) uses for names as they are (no conversion)
        Standard = None

    }
}
