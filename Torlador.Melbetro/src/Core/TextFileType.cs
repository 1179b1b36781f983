namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 文本文件后缀类型
    /// </summary>
    public enum TextFileType
    {
        /// <summary>
        /// 所有类型
        /// </summary>
        all= 0,
        /// <summary>
        /// 文本
        /// </summary>
        plain =1,
        /// <summary>
        /// Members are lowercase to match file suffixes; renaming them changes any text produced
        /// from the name.
        /// </summary>
        markdown=2,
        xml =3,
        html =4,
        /// <summary>
        /// JavaScript
        /// </summary>
        javascript = 5,
        css =6,
        /// <summary>
        /// C#
        /// </summary>
        csharp = 7,
        java= 8,
        /// <summary>
        /// 其他
        /// </summary>
        other =9
    }
}
