/*
 * Identifies storage providers, each with a Chinese display name. The OSS factory keys its
 * services by member name, so renaming a member changes lookups.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS
{
    public enum OssServiceProviderCode : int
    {
        [Text("阿里云", LangCode.zh_CN)]
        Aliyun = 0,
        [Text("亚马逊AWS", LangCode.zh_CN)]
        AWS = 1,
        [Text("微软Azure", LangCode.zh_CN)]
        Azure = 2,
        [Text("腾讯云", LangCode.zh_CN)]
        Tencent = 3,
        [Text("华为云", LangCode.zh_CN)]
        HuaWei = 4,
    }
}
