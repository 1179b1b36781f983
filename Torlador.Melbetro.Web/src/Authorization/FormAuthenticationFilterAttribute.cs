/*
 * Decides whether the current ASP.NET request may proceed under forms authentication.
 * Authorization returns null to let the request continue, or a 401 response carrying a fixed
 * message. A user who is already authenticated passes at once. Otherwise the request cookies go to
 * GetTicket, which finds and decrypts the forms cookie. On success, a GenericPrincipal is placed
 * on both HttpContext.Current.User and Thread.CurrentPrincipal, so code reading either one sees
 * the same identity.
 */
using System;
using System.Security;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Net.Http;
using System.Net;
using System.Web.Security;
using System.Text;

namespace Torlador.Melbetro.Web.Authorization
{
	/// <summary>
	/// 表单认证授权
	/// </summary>
	public class FormAuthenticationFilterAttribute : Attribute
	{
		private const string UnauthorizedMessage = "请求未授权，访问被拒绝。";

		public HttpResponseMessage Authorization()
		{
			if (HttpContext.Current.User != null && HttpContext.Current.User.Identity.IsAuthenticated) return null;
			var requestCookies = HttpContext.Current.Request.Cookies;
			// With no cookies at all, the forms cookie cannot be present, so the request is
			// refused without searching.
			if (requestCookies == null || requestCookies.Count < 1)
			{
				return new HttpResponseMessage(HttpStatusCode.Unauthorized)
				{
					Content = new StringContent(UnauthorizedMessage, Encoding.UTF8)
				};
			}


			FormsAuthenticationTicket ticket = GetTicket(requestCookies);
			if (ticket == null)
			{
				return new HttpResponseMessage(HttpStatusCode.Unauthorized)
				{
					Content = new StringContent(UnauthorizedMessage, Encoding.UTF8)
				};
			}

			// The principal is given no roles, so any role check against it fails.
			GenericPrincipal principal = new GenericPrincipal(new FormsIdentity(ticket), null);
			HttpContext.Current.User = principal;
			Thread.CurrentPrincipal = principal;
			return null;
		}
		/// <summary>
		/// Takes the first cookie whose name matches FormsAuthentication.FormsCookieName. An
		/// expired ticket is turned into null, so it is refused the same way as a missing cookie.
		/// </summary>
		private FormsAuthenticationTicket GetTicket(HttpCookieCollection cookies)
		{

			HttpCookie cookie = null;
			FormsAuthenticationTicket ticket = null;
			{
				foreach (var key in cookies.AllKeys)
				{
					var c = cookies[key];
					if (c.Name == FormsAuthentication.FormsCookieName)
					{
						cookie = c;
						break;
					}
				}
				if (cookie != null)
				{
					ticket = FormsAuthentication.Decrypt(cookie.Value);
					if (ticket != null && ticket.Expired) ticket = null;
				}
			}

			return ticket;
		}
	}
}
