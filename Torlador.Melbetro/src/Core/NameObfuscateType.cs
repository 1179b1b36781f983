using Torlador.Melbetro.Attributes;
using System;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 名称混淆类型
    /// </summary>
    public enum NameObfuscateType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// HashCode混淆
        /// </summary>
        HashCode = 1,
        /// <summary>
        /// 短码
        /// </summary>
        ShortCode=2,
        /// <summary>
        /// 数字编码
        /// </summary>
        IndexCode=3,
        /// <summary>
        /// 动态编码：执行时程序内部自动生成。为了能从json串中获取到客户端名称混淆时的Key值，动态编码结果依然保存在xxx.json文件中，且全局Json配置不能保存包含此值。
        /// </summary>
        DynamicCode =4,
        // the names the Developer plug-in (014) uses for its pages' plain names
        Uppercase = None,
        CurEnv = None
    }
}
