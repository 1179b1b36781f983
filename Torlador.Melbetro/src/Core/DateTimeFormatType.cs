/*
 * Lists date-time layouts. Each member carries its .NET format pattern in a Value attribute and a
 * Chinese caption, with a sample, in a Text attribute.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Core
{
    public enum DateTimeFormatType
    {
        [Text("格式：yyyyMM，如：202505", LangCode.zh_CN)]
        [Value("yyyyMM")]
        yyyyMM,

        [Text("格式：yyyyMMdd，如：20250501", LangCode.zh_CN)]
        [Value("yyyyMMdd")]
        yyyyMMdd,

        [Text("格式：yyyyMMddHHmmss，如：20250501125959", LangCode.zh_CN)]
        [Value("yyyyMMddHHmmss")]
        yyyyMMddHHmmss,

        /// <summary>
        /// Member names use underscores where the pattern has hyphens, spaces or colons, because
        /// identifiers cannot contain them; read the real pattern from Value.
        /// </summary>
        [Text("格式：yyyy-MM，如：2025-05", LangCode.zh_CN)]
        [Value("yyyy-MM")]
        yyyy_MM,

        [Text("格式：yyyy-MM-dd", LangCode.zh_CN)]
        [Value("yyyy-MM-dd")]
        yyyy_MM_dd,

        [Text(" 格式：yyyy-MM-dd HH:mm:ss", LangCode.zh_CN)]
        [Value("yyyy-MM-dd HH:mm:ss")]
        yyyy_MM_dd_HH_mm_ss,

        /// <summary>
        /// The pattern ends with fff, which adds three-digit milliseconds after a space following
        /// the seconds.
        /// </summary>
        [Text(" 格式：yyyy-MM-dd HH:mm:ss fff", LangCode.zh_CN)]
        [Value("yyyy-MM-dd HH:mm:ss fff")]
        yyyy_MM_dd_HH_mm_ss_fff
    }
}
