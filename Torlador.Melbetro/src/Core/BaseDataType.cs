using Torlador.Melbetro.Attributes;
using System;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 字段类型
    /// </summary>
    public enum BaseDataType
    {
        /// <summary>
        /// 整型
        /// </summary>
        [Text("整型,长整型",LangCode.zh_CN)]
        Int = 1,

        /// <summary>
        /// 数值
        /// </summary>
        [Text("数值",LangCode.zh_CN)]
        Numeric,

        /// <summary>
        /// 日期时间
        /// </summary>
        [Text("日期时间",LangCode.zh_CN)]
        DateTime,

        /// <summary>
        /// 字符
        /// </summary>
        [Text("字符",LangCode.zh_CN)]
        Char,

        /// <summary>
        /// 字符串
        /// </summary>
        [Text("字符串",LangCode.zh_CN)]
        String,

        /// <summary>
        /// 文本
        /// </summary>
        [Text("文本",LangCode.zh_CN)]
        Text,
        // the name the Admin plug-in (011) uses: a bool is stored in an integer column
        Boolean = Int,
        // the older kinds the System.Web layer (001) names beside them (its schema page lists them apart); no column has them now
        Decimal = 10, Double = 11, LargeString = 12
    }
}
