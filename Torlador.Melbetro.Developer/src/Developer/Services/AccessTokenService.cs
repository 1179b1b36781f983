/*
 * Issues and looks up stored access tokens through the base service's object store, using the
 * database session held by Config. NewAccessToken saves a new record keyed by a fresh GUID value.
 * GetAccessToken finds one whose client, IP, use count and expiry allow the caller, and the
 * IAccessTokenService members wrap these two to hand back only the token string. CheckAccessToken
 * performs no lookup.
 */
using System;

using System.Linq.Expressions;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Security;

using Torlador.Melbetro.Extensions;

using Torlador.Melbetro.Log;
using Torlador.Melbetro.Containers;

using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Security;

using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.Developer.Core;


namespace Torlador.Melbetro.Developer.Services
{
    /// <summary>
    /// 后台基础功能的默认实现
    /// </summary>
    internal class AccessTokenService : BizBaseService, IApiAccessTokenService, IAccessTokenService
    {
        public override ServiceLifeScope LifeScope
        {
            get { return ServiceLifeScope.Default; }
        }

        public AccessTokenService() : base(false) { }



        protected override IDBSession DbSession
        {
            // Resolved on every access, so Config.InitialConfig must have run first or GetConfig
            // returns null and this throws.
            get { return Config.GetConfig().DbSession; }
        }

        public AccessToken GetAccessToken(string requestUrl, string clientId, string clientIp)
        {
            //在这里要根据返回的IP判断是否要进行安全验证
            AccessToken token = GetObject<AccessToken>(null,
                p => (p.ClientId == clientId || p.ClientId == "")
                && (p.ClientIp.Contains(clientIp) || p.ClientIp == "" || p.ClientIp == "*")
                && (p.UsedCount < p.MaxCount || p.MaxCount == 0)
                && p.ExpireAt > DateTime.Now.ToLongTimeStamp()
            );

            return token;
        }

        public AccessToken NewAccessToken(string auhorizationUrlPattner, string authoirzationToClientId, string authoirzationToClientIp, long expireAt, string fromAccessToken = "", int maxCount = 0)
        {
            // The token value is a new GUID string, so each call yields a distinct token even for
            // identical arguments.
            AccessToken token = new AccessToken()
            {
                TokenValue = Guid.NewGuid().ToString(),
                UrlPattner = auhorizationUrlPattner,
                ClientId = authoirzationToClientId,
                ClientIp = authoirzationToClientIp,
                ExpireAt = expireAt,
                FromAccessToken = fromAccessToken,
                MaxCount = maxCount
            };
            // Marking the object as Create makes SaveObject insert it as a new record.
            token.SetState(ObjectStateType.Create);
            SaveObject(null, token, true);

            return token;
        }

        #region IAccessTokenService



        public string GetAccessTokenValue(string requestUrl, string clientId, string clientIp)
        {
            AccessToken token = GetAccessToken(requestUrl, clientId, clientIp);
            if (token != null)
            {
                return token.TokenValue;
            }

            // An empty string, not null, signals that no matching token exists.
            return "";
        }

        public string GrantAccessToken(string auhorizationUrlPattner, string authoirzationToClientId, string authoirzationToClientIp, long expireAt, string fromAccessToken = "", int maxCount = 0)
        {
            var token = NewAccessToken(auhorizationUrlPattner, authoirzationToClientId, authoirzationToClientIp, expireAt, fromAccessToken, maxCount);
            return token.TokenValue;
        }

        public bool CheckAccessToken(string accessToken, string requestUrl, string clientId, string clientIp,string hostId)
        {
            //这里建议先不启用，等启用了 API 网关以后再启用
            Console.Out.WriteLog(Torlador.Melbetro.Log.LogLevel.Warning, "CheckAccessToken 暂不启用 , 待 API 网关成熟后 启用");
            // Accepts every token for every request after logging a warning.
            return true;
        }

        #endregion

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
