using System.Web.Security;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Web.Authorization;
using Torlador.Melbetro.Web.Controllers;
using Torlador.Melbetro.Web.Service;

namespace Torlador.Melbetro.Web.Site
{
    /// <summary>
    /// The site's sign-in (the login page WebApplication.Initial names): a session in the layer's session store and a
    /// forms-authentication ticket. Answers only this machine (the bind-IP check) and pages of this host (the cross-domain
    /// check: a Referer on 127.0.0.1 or localhost).
    /// </summary>
    [ServiceBindIP(true, "127.0.0.1")]
    [ServiceCrossDomain(true, "127.0.0.1", "localhost")]
    public class UserController : BaseController
    {
        [PramaRule("name", "用户名", 1, 50, true)]
        [ApiService("登录", false, ServiceAccessLevel.Public, false)]
        public object Login(string name)
        {
            FormsAuthentication.SetAuthCookie(name, false);
            var request = Context.Request;
            return SignIn(name, new JsonObject { { "name", name } }, GetClientIp(), request.Url.Host, request.UrlReferrer?.ToString(), request.UserAgent);
        }

        [ApiService("退出", true, ServiceAccessLevel.Public, false)]
        public void Logout()
        {
            SignOut();
            FormsAuthentication.SignOut();
        }
    }

    /// <summary>
    /// The signed-in user, behind the forms-authentication filter.
    /// </summary>
    [FormAuthenticationFilter]
    public class MemberController : BaseController
    {
        [ApiService("当前用户", false, ServiceAccessLevel.Public, false)]
        public object Me() => Context.User.Identity.Name;
    }
}
