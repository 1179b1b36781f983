/*
 * Merchant user status codes with Chinese display text. Normal is 0, so a default-initialised
 * value reads as Normal, and Black is the only negative value.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS
{
    public enum MerchUserStatus
    {
        [Text("禁用", LangCode.zh_CN)]
        Black = -1,

        [Text("正常", LangCode.zh_CN)]
        Normal = 0,

        [Text("待审核", LangCode.zh_CN)]
        Uncheck = 1,

        [Text("活跃", LangCode.zh_CN)]
        Effective = 2,

        [Text("被停用", LangCode.zh_CN)]
        Stop = 3,
    }
}
