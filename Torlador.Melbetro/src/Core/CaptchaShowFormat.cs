namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 验证码显示格式
    /// </summary>
 
    public enum CaptchaShowFormat
    {
        /// <summary>
        /// 原始文本
        /// </summary>
        Raw,

        /// <summary>
        /// 图片
        /// </summary>
        Image
    }
}
