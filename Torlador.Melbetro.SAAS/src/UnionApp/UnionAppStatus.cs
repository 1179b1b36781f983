using Torlador.Melbetro.Attributes;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// Union应用授权状态
    /// </summary>
    [JsonConverter( typeof( JsonStringEnumConverter ) )]
    public enum UnionAppStatus
    {
        /// <summary>
        /// 系统异常
        /// </summary>
        [Text( "系统异常" )]
        Abnormal = -3,

        /// <summary>
        /// 授权已过期
        /// </summary>
        [Text( "授权过期" )]
        Expired = -2,

        /// <summary>
        /// 审核不通过
        /// </summary>
        [Text( "已拒绝" )]
        Denied = -1,

        /// <summary>
        /// 待发起授权
        /// </summary>
        [Text( "待授权" )]
        NoAuthorization,

        /// <summary>
        /// 授权已发起，审核中
        /// </summary>
        [Text( "授权审核中" )]
        Authorizing,

        /// <summary>
        /// 授权已通过
        /// </summary>
        [Text( "已授权" )]
        Available
    }
}
