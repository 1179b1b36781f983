/*
 * Checks the HTTP Digest Authorization header of the current request and, when the client's
 * response hash matches the one computed here, signs the user in on both the thread and the HTTP
 * context. The header is parsed by Header, its nonce and counter are checked by NonceHelper, and
 * the password comes from the overridable GetPassword. A missing header, a rejected nonce, a wrong
 * hash or an exception each leave status 401 with a WWW-Authenticate challenge.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Web;

using Torlador.Melbetro;

namespace Torlador.Melbetro.Web.Authorization
{
	public class AuthenticationHandler
	{
		/// <summary>
		/// The stored password of the user that the digest is checked against; null signs no one in.
		/// </summary>
		protected virtual string GetPassword(string userName)
		{
			return null;
		}

		protected void SendAsync()
		{
			HttpContext context = HttpContext.Current;
			HttpRequest httpRequest = context.Request;

			HttpResponse httpResponse = context.Response;
			try
			{
				var headers = httpRequest.Headers;
				var authHeader = httpRequest.Headers.Get("Authorization");

				if (authHeader != null)
				{
					Header fullHeader = new Header(authHeader, httpRequest.HttpMethod);
					if (NonceHelper.IsValid(fullHeader.Nonce, fullHeader.NounceCounter))
					{
						string password = GetPassword(fullHeader.UserName);

						string ha1 = String.Format("{0}:{1}:{2}", fullHeader.UserName, fullHeader.Realm, password).ToMD5Hash();
						string ha2 = String.Format("{0}:{1}", fullHeader.Method, fullHeader.Uri).ToMD5Hash();
						// The result follows RFC 2617 digest with qop "auth": MD5 of ha1, nonce,
						// nonce count, cnonce, "auth" and ha2, where ha1 hashes
						// "user:realm:password" and ha2 hashes "method:uri".
						string fullHash = String.Format("{0}:{1}:{2}:{3}:{4}:{5}", ha1, fullHeader.Nonce, fullHeader.NounceCounter, fullHeader.Cnonce, "auth", ha2).ToMD5Hash();

						// The hashes are built even when the password is null, so this null check
						// is what keeps an unknown user from signing in.
						if (password != null && String.CompareOrdinal(fullHeader.Response, fullHash) == 0)
						{
						// Sign the current user in!
							var claims = new List<Claim> { 
								new Claim(ClaimTypes.Name, fullHeader.UserName),
								new Claim(ClaimTypes.AuthenticationMethod, "Password")
							};

							var identities = new List<ClaimsIdentity> { new ClaimsIdentity(claims, "Digest") };
							ClaimsPrincipal principal = new ClaimsPrincipal(identities);

							Thread.CurrentPrincipal = principal; // Current thread

							if (HttpContext.Current != null)
							{
								HttpContext.Current.User = principal; // Current HTTP request
							}
						}
						else
						{
							httpResponse.StatusCode = 401;
						}
					}
					else
					{
						httpResponse.StatusCode = 401;
					}
				}
				else
				{
					httpResponse.StatusCode = 401;
				}

				// The three 401 branches above share this one challenge.
				if (httpResponse.StatusCode == 401)
				{
					httpResponse.AppendHeader("WWW-Authenticate", Header.UnauthorizedResponseHeader.ToString());
				}
			}
			catch (System.Exception)
			{
				// A parse, nonce or lookup exception ends in the same challenge as a failed check.
				httpResponse.StatusCode = 401;
				httpResponse.AppendHeader("WWW-Authenticate", Header.UnauthorizedResponseHeader.ToString());
			}
		}
	}
}
