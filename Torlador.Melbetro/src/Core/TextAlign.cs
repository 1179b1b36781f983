namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 文字对齐方式
    /// </summary>
    public enum TextAlign
    {
        /// <summary>
        /// 左对齐
        /// </summary>
        Left= 0,
        /// <summary>
        /// 居中
        /// </summary>
        Center = 1,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right = 2,
    }
}
