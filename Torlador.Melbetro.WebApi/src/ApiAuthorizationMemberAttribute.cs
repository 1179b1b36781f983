/*
 * Attribute a controller can carry to name two members, one holding an access token and one
 * holding a host id. The constructor's defaults, "accessToken" and "browserId", match the property
 * initializers, so those names hold unless others are passed.
 */
using Microsoft.AspNetCore.Mvc;
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// API授权标志字段名
    /// </summary>
    /// <remarks>控制器使用</remarks>
    public class ApiAuthorizationMemberAttribute : Attribute
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="accessTokenMember">Token字段名</param>
        /// <param name="hostIdMember">HostId字段名</param>
        public ApiAuthorizationMemberAttribute(string accessTokenMember = "accessToken", string hostIdMember = "browserId")
        {
            // These assignments run after the property initializers, so any argument passed, even
            // null, replaces the default name.
            AccessTokenMember = accessTokenMember;
            HostIdMember = hostIdMember;
        }

        /// <summary>
        /// Token字段名
        /// </summary>
        public string AccessTokenMember { get; private set; } = "accessToken";

        /// <summary>
        /// HostId字段名
        /// </summary>
        public string HostIdMember { get; private set; } = "browserId";

    }
}
