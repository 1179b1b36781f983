namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 参数类型
    /// </summary>
    public enum ArgumentValueType : int
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 字符串
        /// </summary>
        String = 1,
        /// <summary>
        /// 数字
        /// </summary>
        Decimal = 2,
        /// <summary>
        /// 枚举
        /// </summary>
        Enum = 3,
        /// <summary>
        /// JSON
        /// </summary>
        Json = 4,
        /// <summary>
        /// 数组
        /// </summary>
        Array = 5,
        /// <summary>
        /// JSON数组
        /// </summary>
        JsonArray = 6,
        /// <summary>
        /// File and FileArray carry no summary; their numbering continues the sequence, so existing
        /// values must keep their numbers.
        /// </summary>
        File = 7,
        FileArray = 8
    }
}
