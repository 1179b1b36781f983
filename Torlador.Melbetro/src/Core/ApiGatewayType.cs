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
        Local,

        // the gateways the Developer plug-in (014) names (their lower-case names go to the page scripts)
        [Text("LIMS网关", LangCode.zh_CN)]
        LimsGateway,

        [Text("Torlador网关", LangCode.zh_CN)]
        TorladorGateway,

        [Text("智能应用", LangCode.zh_CN)]
        SmartApp,

        [Text("公共网关", LangCode.zh_CN)]
        Public
    }
}
