/*
 * Declares an IService contract for access tokens: checking one against request URL, client id,
 * client IP and host id, reading a token value, and granting one.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IAccessTokenService : IService
	{
		bool CheckAccessToken(string accessToken, string requestUrl, string clientId, string clientIp, string hostId);

		string GetAccessTokenValue(string requestUrl, string clientId, string clientIp);

		string GrantAccessToken(string auhorizationUrlPatten, string authoirzationToClientId, string authoirzationToClientIp, long expireAt, string fromAccessToken = "", int maxCount = 0);
    }
}
