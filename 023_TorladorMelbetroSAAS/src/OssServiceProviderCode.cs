using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// The enum name is used as the key when inner services are registered and looked up.
    /// </summary>
    public enum OssServiceProviderCode : int
    {
        /// <summary>
        /// Zero is the default, so an unset provider code routes to Aliyun.
        /// </summary>
        [Text("阿里云", LangCode.Cn)]
        Aliyun = 0,
        [Text("亚马逊AWS", LangCode.Cn)]
        AWS = 1,
        [Text("微软Azure", LangCode.Cn)]
        Azure = 2,
        [Text("腾讯云", LangCode.Cn)]
        Tencent = 3,
        [Text("华为云", LangCode.Cn)]
        HuaWei = 4,
    }
}
