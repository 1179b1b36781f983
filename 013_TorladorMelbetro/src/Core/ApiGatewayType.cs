using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// API网关类型
    /// </summary>
    [MyClass("API网关类型", MyClassAttribute.ClassType.Enum)]
    public enum ApiGatewayType
    {
        /// <summary>
        /// 远程
        /// </summary>
        [Text("远程", LangCode.zh_CN)]
        Remote,

        /// <summary>
        /// 本地
        /// </summary>
        [Text("本地", LangCode.zh_CN)]
        Local
    }
}
