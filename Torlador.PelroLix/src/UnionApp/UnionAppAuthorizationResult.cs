/*
 * Authorization outcome: Denied is -1, Authorizing 0 and Authorized 1, so an unset value reads as
 * Authorizing.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.PelroLix.UnionApp
{
    /// <summary>
    /// JsonStringEnumConverter makes System.Text.Json write and read the member names, such as
    /// "Denied", rather than the numbers.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum UnionAppAuthorizationResult
    {
        [Text("已拒绝")]
        Denied = -1,
        [Text("审核中")]
        Authorizing = 0,
        [Text("已授权")]
        Authorized = 1
    }
}
