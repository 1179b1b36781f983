using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.DBServices
{
    /// <summary>
    /// 视图类型
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// 简单视图
        /// </summary>
        [Color("blue")]
        [Text("简单视图", LangCode.zh_CN)]
        Simple,
        /// <summary>
        /// 二维关联视图
        /// </summary>
        [Color("green")]
        [Text("Join视图", LangCode.zh_CN)]
        JoinView,
        /// <summary>
        /// 纵向并集关联视图
        /// </summary>
        [Color("red")]
        [Text("Union视图", LangCode.zh_CN)]
        UnionView
    }
}
