/*
 * Restricts API calls, per class or method and possibly several times over, by the calling app and
 * by source IP. ValidateUnionApp compares the client id decrypted from an authorization string
 * with UnionAppId, where "*" matches every app. ValidateIp uses IPList as an allow list or a deny
 * list, depending on Allowed. The two shorter constructors pass "*" for the app id to the
 * three-argument one.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using System;

namespace Torlador.Melbetro.WebApi
{

    /// <summary>
    /// ip绑定
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class ApiServiceIpBindAttribute : Attribute, IApiSourceIpBind
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ApiServiceIpBindAttribute()
            : this("*", true, "%")
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ApiServiceIpBindAttribute(bool allowed, params string[] list)
            : this("*", allowed, list)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="unionAppId">AppId</param>
        /// <param name="allowed">是否为允许列表(false:不允许列表)</param>
        /// <param name="list">IP列表</param>
        public ApiServiceIpBindAttribute(string unionAppId, bool allowed, params string[] list)
        {
            // An empty app id is rejected, so callers must pass "*" explicitly to match every app.
            if (string.IsNullOrEmpty(unionAppId)) throw new ArgumentNullException("unionAppId");

            this.UnionAppId = unionAppId;
            this.Allowed = allowed;
            this.IPList = list;
        }

        /// <summary>
        /// 合作商ID/公司AppId
        /// </summary>
        public string UnionAppId { get; private set; }

        /// <summary>
        /// 是否允许列表
        /// </summary>
        public bool Allowed { get; set; }

        /// <summary>
        /// IP列表
        /// </summary>
        public string[] IPList { get; set; }

        /// <summary>
        /// Returns false when the authorization string is empty, when no authorization service is
        /// registered, or when decryption yields nothing.
        /// </summary>
        public bool ValidateUnionApp(string authorizationStr)
        {
            if (string.IsNullOrEmpty(this.UnionAppId) || this.UnionAppId == "*")
            {
                return true;
            }
            if (string.IsNullOrEmpty(authorizationStr))
                return false;

            // the caller's app is the clientId of its authorization data, as GetClientId reads it
            var auth = ServicesContainer.GetService<IAuthorizationCodeService>(null)?.Decrypt(authorizationStr);
            return auth != null && auth.ContainsKey("clientid") && auth.Get<string>("clientid") == this.UnionAppId;
        }

        /// <summary>
        /// With Allowed true, an IP outside IPList fails. With Allowed false, an IP inside IPList
        /// fails. The two checks exclude each other, so at most one can clear rs.
        /// </summary>
        public bool ValidateIp(string ip)
        {
            bool rs = true;
            if (this.Allowed == true && !IpHelper.IpInRanges(ip, this.IPList))
            {
                rs = false;
            }

            // For example, with Allowed false and the IP found in IPList, the result is false.
            if (this.Allowed == false && IpHelper.IpInRanges(ip, this.IPList))
            {
                rs = false;
            }
            return rs;
        }
    }
}
