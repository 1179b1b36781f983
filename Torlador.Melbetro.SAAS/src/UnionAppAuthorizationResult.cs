/*
 * Records the outcome of an app authorization review. JsonStringEnumConverter serializes members
 * by name, so Authorized is written as "Authorized", not 1.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum UnionAppAuthorizationResult : int
    {
        [Text("已拒绝", LangCode.zh_CN)]
        Denied = -1,
        [Text("审核中", LangCode.zh_CN)]
        Authorizing = 0,
        [Text("已授权", LangCode.zh_CN)]
        Authorized = 1,
    }
}
