/*
 * Gives an app's authorization state, with negative values for failures and names in JSON.
 * Authorizing is 1 here but 0 in UnionAppAuthorizationResult, so casting numbers between the two
 * enums mismatches states.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum UnionAppStatus
    {
        [Text("系统异常", LangCode.zh_CN)]
        Abnormal = -3,
        [Text("授权过期", LangCode.zh_CN)]
        Expired = -2,
        [Text("已拒绝", LangCode.zh_CN)]
        Denied = -1,
        [Text("待授权", LangCode.zh_CN)]
        NoAuthorization = 0,
        [Text("授权审核中", LangCode.zh_CN)]
        Authorizing = 1,
        [Text("已授权", LangCode.zh_CN)]
        Available = 2,
    }
}
