/*
 * Attribute that restricts a class or method to certain client IP addresses, optionally tied to an
 * app id and token; it may be applied several times. Allowed selects the mode: when true the
 * address must be in IPList, and when false it must not be. The wildcard "*" credentials and the
 * "%" list entry let the default attribute pass any address.
 */
using Torlador.Melbetro.Helpers;
using System;

namespace Torlador.Melbetro.Web.Service
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class ServiceBindIPAttribute : System.Attribute, IServiceBindIP
    {
        public string AppId { get; private set; }
        public string AppToken { get; private set; }
        public string[] IPList { get; set; }
        public bool Allowed { get; set; }

        public ServiceBindIPAttribute()
            : this("*", "*", true, new string[] { "%" })
        {
        }

        public ServiceBindIPAttribute(bool allowed, params string[] list)
            : this("*", "*", allowed, list)
        {
        }

        /// <summary>
        /// Empty as well as null credentials throw; use "*" to accept any app.
        /// </summary>
        public ServiceBindIPAttribute(string appId, string appToken, bool allowed, params string[] list)
        {
            if (string.IsNullOrEmpty(appId))
            {
                throw new System.ArgumentNullException("appId");
            }
            if (string.IsNullOrEmpty(appToken))
            {
                throw new System.ArgumentNullException("appToken");
            }
            this.AppId = appId;
            this.AppToken = appToken;
            this.Allowed = allowed;
            this.IPList = list;
        }

        public bool Validate(string appId, string appToken, string ip)
        {
            bool state = true;
            if (string.IsNullOrEmpty(appId))
            {
                return false;
            }
            if (string.IsNullOrEmpty(appToken))
            {
                return false;
            }
            // A stored "*" skips the check; otherwise the values are compared case-insensitively
            // through ToLower.
            if (this.AppId != "*" && this.AppId.ToLower() != appId.ToLower())
            {
                return false;
            }
            if (this.AppToken != "*" && this.AppToken.ToLower() != appToken.ToLower())
            {
                return false;
            }
            // The two tests exclude each other: in allow mode an address outside the list fails,
            // and in deny mode an address inside it fails. For example, new
            // ServiceBindIPAttribute(false, "%") rejects every address.
            if (this.Allowed && !IpInList(ip))
            {
                state = false;
            }
            if (!this.Allowed && IpInList(ip))
            {
                state = false;
            }

            return state;
        }

        /// <summary>
        /// Runs the same list test without the app id and token checks.
        /// </summary>
        public bool Validate(string ip)
        {
            bool state = true;
            if (this.Allowed && !IpInList(ip))
            {
                state = false;
            }
            if (!this.Allowed && IpInList(ip))
            {
                state = false;
            }
            return state;
        }

        /// <summary>
        /// The entry "%" (the default list) matches any address.
        /// </summary>
        private bool IpInList(string ip)
        {
            return (this.IPList != null && Array.IndexOf(this.IPList, "%") >= 0) || IpHelper.IpInRanges(ip, this.IPList);
        }
    }
}
