using Torlador.Melbetro.Attributes;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 使用的环境版本
    /// </summary>
    [BitEnum("环境版本")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum EnvVersion
    {
        /// <summary>
        /// 未启动
        /// </summary>
        [Text("未启动", LangCode.zh_CN)]
        None = 0,

        /// <summary>
        /// 演示版
        /// </summary>
        [Text("演示版", LangCode.zh_CN)]
        Demo = 1,

        /// <summary>
        /// 开发版
        /// </summary>
        [Text("开发版", LangCode.zh_CN)]
        Develop = 2,

        /// <summary>
        /// 内部测试
        /// </summary>
        [Text("内部测试", LangCode.zh_CN)]
        Alpha = 4,

        /// <summary>
        /// 公开测试
        /// </summary>
        [Text("公开测试", LangCode.zh_CN)]
        Beta = 8,

        /// <summary>
        /// 正式版
        /// </summary>
        [Text("正式版", LangCode.zh_CN)]
        Release = 16
    }
}
