using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 重量单位
    /// </summary>
    public enum WeightUnit
    {
        /// <summary>
        /// 未设置
        /// </summary>
        [Text("未设置", LangCode.zh_CN)]
        None,

        /// <summary>
        /// 毫克
        /// </summary>
        [Text("毫克", LangCode.zh_CN)]
        Milligram,

        /// <summary>
        /// 盎司
        /// </summary>
        [Text("盎司", LangCode.zh_CN)]
        Ounces,

        /// <summary>
        /// 磅
        /// </summary>
        [Text("磅", LangCode.zh_CN)]
        Pound,

        /// <summary>
        /// 克
        /// </summary>
        [Text("克", LangCode.zh_CN)]
        Gram,

        /// <summary>
        /// 千克
        /// </summary>
        [Text("千克", LangCode.zh_CN)]
        Kilogram,

        /// <summary>
        /// 吨
        /// </summary>
        [Text("吨", LangCode.zh_CN)]
        Tonne,
    }
}
