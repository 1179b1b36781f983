namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 字母类型
    /// </summary>
    public enum LetterType
    {
        /// <summary>
        /// 正常
        /// </summary>
        [System.ComponentModel.Description("正常")]
        NA,
        /// <summary>
        /// 大写
        /// </summary>
        [System.ComponentModel.Description("大写")]
        Upper,
        /// <summary>
        /// 小写
        /// </summary>
        [System.ComponentModel.Description("小写")]
        Lower
    }
}
