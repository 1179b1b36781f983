using Torlador.Melbetro.Attributes;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// 管理应用审核状态
    /// </summary>
    [JsonConverter( typeof( JsonStringEnumConverter ) )]
    public enum UnionAppAuthorizationResult
    {
        /// <summary>
        /// 已拒绝
        /// </summary>
        [Text( "已拒绝" )]
        Denied = -1,

        /// <summary>
        /// 等待审核结果
        /// </summary>
        [Text( "审核中" )]
        Authorizing = 0,

        /// <summary>
        /// 已授权
        /// </summary>
        [Text( "已授权" )]
        Authorized = 1
    }
}
