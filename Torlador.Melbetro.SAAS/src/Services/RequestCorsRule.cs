/*
 * An attribute describing one referer rule: a client id ("*" matches any client), a list of domain
 * prefixes, and whether a match allows or denies. The parameterless constructor builds an allow
 * rule for any client with the single entry "%". Validate returns true when an allow rule's list
 * matches the referer, or when a deny rule's list does not; the client-id overload also requires
 * the client id to match, ignoring case. RefererInDomainList does the matching: "%" matches any
 * non-empty referer, and any other entry must be a prefix ending at a boundary.
 */
using System;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 验证来源域名跨域访问规则
    /// </summary>
    public class RequestCorsRule : Attribute
    {
        /// <summary>
        /// 对端客户端唯一标识
        /// </summary>
        public string ClientId { get; private set; }
       /// <summary>
       /// 域名列表
       /// </summary>
        public string[] DomainList { get; set; }
       
        /// <summary>
        /// 是否运行访问
        /// true ：允许
        /// false ：拒绝
        /// </summary>
        public bool Allowed { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public RequestCorsRule() : this("*", true, "%") { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="allowed">允许</param>
        /// <param name="list">域名列表</param>
        public RequestCorsRule(bool allowed, params string[] list) : this("*", allowed, list) { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="clientId">对端客户端唯一标识</param>
        /// <param name="allowed">允许</param>
        /// <param name="list">域名列表</param>
        public RequestCorsRule(string clientId, bool allowed, params string[] list)
        {

            // An empty client id is rejected, so a rule meant for any client must use "*".
            if (string.IsNullOrEmpty(clientId)) throw new ArgumentNullException("clientId");
            ClientId = clientId;
            Allowed = allowed;
            DomainList = list;
        }

        /// <summary>
        /// 期望客户端的referer是否在允许的域名之的
        /// </summary>
        /// <param name="clientId">对端客户端唯一标识</param>
        /// <param name="referer">请求来源网页</param>
        /// <returns>
        /// true ： ok
        /// false： Fail
        /// </returns>
        public bool Validate(string clientId, string referer)
        {
            var ret = true;
            // An empty caller id fails even when the rule's ClientId is "*".
            if (string.IsNullOrEmpty(clientId)) return false;
            if (ClientId != "*")
            {
                // The two ids are compared after lower-casing, so "App1" and "app1" match.
                if (ClientId.ToLower() != clientId.ToLower()) return false;
            }
            // Allowed and !Allowed are mutually exclusive, so exactly one of the two branches
            // runs.
            if (Allowed)
            {
                if (!RefererInDomainList(referer))
                    ret = false;
            }
            if (!Allowed)
            {
                if (RefererInDomainList(referer))
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 期望客户端的referer是否在允许的域名之的
        /// </summary>
        /// <param name="referer">请求来源网页</param>
        /// <returns>
        /// true ： ok
        /// false： Fail
        /// </returns>
        public bool Validate(string referer)
        {
            // Same allow/deny logic as the overload above, without any client-id check.
            var ret = true;
            if (Allowed)
            {
                if (!RefererInDomainList(referer))
                    ret = false;
            }
            if (!Allowed)
            {
                if (RefererInDomainList(referer))
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 期望客户端的referer是否在允许的域名之的
        /// 【未开放过，也不建议开放】
        /// </summary>
        /// <param name="referer">请求来源网页</param>
        /// <returns>
        /// true ： ok
        /// false： Fail
        /// </returns>
        private bool RefererInDomainList(string referer)
        {
            var ret = false;
            // An empty referer never matches, not even "%". An allow rule therefore rejects it,
            // and a deny rule accepts it.
            if (string.IsNullOrEmpty(referer)) return ret;
            // A null list matches nothing.
            if (DomainList == null) return ret;
            foreach (var item in DomainList)
            {
                // Blank entries are skipped rather than treated as matching.
                if (string.IsNullOrEmpty(item)) continue;
                var lowerReferer = referer.Trim().ToLower();
                var lowerDomain = item.Trim().ToLower();
                var matches = lowerDomain == "%" || (lowerReferer.StartsWith(lowerDomain) && (lowerReferer.Length == lowerDomain.Length || lowerDomain.EndsWith("/") || "/?#".IndexOf(lowerReferer[lowerDomain.Length]) >= 0));
                if (matches)
                {
                    // The first matching entry decides the result, so the order of entries does
                    // not change the outcome.
                    ret = true;
                    break;
                }
            }

            return ret;
        }
    }
}
