/*
 * Attribute that restricts a class or method by the request's referer, optionally tied to an app
 * id and token. It uses the same allow or deny modes and "*" credential wildcard as
 * ServiceBindIPAttribute. Validate calls RefererInDomainList, which trims and lowercases the
 * referer and each entry. It then asks RefererMatchesEntry whether the referer starts with the
 * entry at a URL boundary.
 */
using Torlador.Melbetro.Helpers;
using System;

namespace Torlador.Melbetro.Web.Service
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class ServiceCrossDomainAttribute : Attribute, IServiceCrossDomain
    {
        public string AppId { get; private set; }
        public string AppToken { get; private set; }
        public string[] DomainList { get; set; }
        public bool Allowed { get; set; }

        public ServiceCrossDomainAttribute()
            : this("*", "*", true, new string[] { "%" })
        {
        }

        public ServiceCrossDomainAttribute(bool allowed, params string[] list)
            : this("*", "*", allowed, list)
        {
        }

        public ServiceCrossDomainAttribute(string appId, string appToken, bool allowed, params string[] list)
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
            this.DomainList = list;
        }

        public bool Validate(string appId, string appToken, string referer)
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
            if (this.AppId != "*" && this.AppId.ToLower() != appId.ToLower())
            {
                return false;
            }
            if (this.AppToken != "*" && this.AppToken.ToLower() != appToken.ToLower())
            {
                return false;
            }
            if (this.Allowed && !RefererInDomainList(referer))
            {
                state = false;
            }
            if (!this.Allowed && RefererInDomainList(referer))
            {
                state = false;
            }
            return state;
        }

        public bool Validate(string referer)
        {
            bool state = true;
            if (this.Allowed && !RefererInDomainList(referer))
            {
                state = false;
            }
            if (!this.Allowed && RefererInDomainList(referer))
            {
                state = false;
            }
            return state;
        }

        private bool RefererInDomainList(string referer)
        {
            bool state = false;
            // A missing referer never matches, not even "%". In allow mode, including the default
            // attribute, such a request fails; in deny mode it passes.
            if (string.IsNullOrEmpty(referer))
            {
                return state;
            }
            if (this.DomainList == null)
            {
                return state;
            }

            foreach (string lstItem in this.DomainList)
            {
                // Empty entries are skipped instead of matching everything, as an empty prefix
                // would.
                if (string.IsNullOrEmpty(lstItem))
                {
                    continue;
                }
                else if (RefererMatchesEntry(referer.Trim().ToLower(), lstItem.Trim().ToLower()))
                {
                    state = true;
                    break;
                }
            }
            return state;
        }

        private static bool RefererMatchesEntry(string referer, string entry)
        {
            if (entry == "%")
            {
                return true;
            }
            if (!referer.StartsWith(entry))
            {
                return false;
            }
            if (referer.Length == entry.Length)
            {
                return true;
            }
            char last = entry[entry.Length - 1];
            // An entry already ending in /, ? or # marks the boundary itself, so any longer
            // referer matches.
            if (last == '/' || last == '?' || last == '#')
            {
                return true;
            }
            char next = referer[entry.Length];
            if (next == '/' || next == '?' || next == '#')
            {
                return true;
            }
            // Any other next character means the entry is only part of a longer host name or path
            // segment.
            if (next != ':')
            {
                return false;
            }
            // Skips the digits of a port after the colon. At least one digit is needed, and the
            // port must end the referer or be followed by /, ? or #.
            int i = entry.Length + 1;
            int digits = 0;
            while (i < referer.Length && char.IsDigit(referer[i]))
            {
                i++;
                digits++;
            }
            if (digits == 0)
            {
                return false;
            }
            return i == referer.Length || referer[i] == '/' || referer[i] == '?' || referer[i] == '#';
        }
    }
}
