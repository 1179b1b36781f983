using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Torlador.Melbetro.Web.Authorization
{
    /// <summary>
    /// HTTP Digest 认证头（RFC 2617，qop=auth）：请求的 Authorization 头按字段解析；未认证时回应的质询头
    /// </summary>
    public class Header
    {
        public const string DefaultRealm = "Torlador.Melbetro.Web";

        public string UserName { get; private set; }
        public string Realm { get; private set; }
        public string Nonce { get; private set; }
        public string Uri { get; private set; }
        public string NounceCounter { get; private set; }
        public string Cnonce { get; private set; }
        public string Response { get; private set; }
        public string Method { get; private set; }

        private Header() { }

        public Header(string header, string method)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : header,
                @"(\w+)\s*=\s*(?:""([^""]*)""|([^,\s]*))"))
            {
                values[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
            }
            string Value(string key) => values.TryGetValue(key, out var v) ? v : null;
            UserName = Value("username");
            Realm = Value("realm");
            Nonce = Value("nonce");
            Uri = Value("uri");
            NounceCounter = Value("nc");
            Cnonce = Value("cnonce");
            Response = Value("response");
            Method = method;
        }

        /// <summary>
        /// 质询头：新的 nonce
        /// </summary>
        public static Header UnauthorizedResponseHeader => new Header { Realm = DefaultRealm, Nonce = NonceHelper.Generate() };

        public override string ToString() => $"Digest realm=\"{Realm}\", nonce=\"{Nonce}\", qop=\"auth\"";
    }
}
