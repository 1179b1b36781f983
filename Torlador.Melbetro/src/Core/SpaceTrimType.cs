using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 去除空格类型
    /// </summary>
    public enum SpaceTrimType
    {
        /// <summary>
        /// 不处理
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("不处理", LangCode.zh_CN)]
        None = 0,

        /// <summary>
        /// 删除左边
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("删除左边空格", LangCode.zh_CN)]
        Start = 1,
        /// <summary>
        /// 删除右边
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("删除右边空格", LangCode.zh_CN)]
        End = 2,
        /// <summary>
        /// 删除前后空格
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("删除前后空格", LangCode.zh_CN)]
        StartAndEnd = 3,
        /// <summary>
        /// 删除全部空格
        /// </summary>
        [Torlador.Melbetro.Attributes.Text("删除全部空格", LangCode.zh_CN)]
        All = 4
    }
}
