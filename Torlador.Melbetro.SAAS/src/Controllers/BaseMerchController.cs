/*
 * Abstract controller base that builds one merchant-user request terminal per controller instance
 * and resolves the signed-in merchant user. The terminal carries the session and merchant only
 * when a token is checked, and the union app and its merchant only when authorization is checked.
 * MerchantUser is loaded only when authorization is checked. GetCurrentMerchUser caches in
 * HttpContext.Items and otherwise loads by the session's owner merchant key and user key.
 */
using System.Web;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.SAAS.Extensions;

namespace Torlador.Melbetro.SAAS.Controllers;

public abstract class BaseMerchController : SAASController
{
    protected Terminals.IMerchantUserTerminal Terminal { get; private set; }

    protected IMerchantUser MerchantUser { get; private set; }

    /// <summary>
    /// This reads through Terminal, so it throws if used before InitialTerminal has run. It is null
    /// when the token was not checked.
    /// </summary>
    protected IMerchant Merchant => this.Terminal.Merchant;

    protected override WebApi.Core.IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
    {
        if (this.Terminal == null)
        {
            this.Terminal = new Entities.MerchantUserTerminal(apiService, checkToken ? this.GetSession() : null, base.GetClientInfo(), checkToken, checkAuthorization)
            {
                FromUnionApp = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionApp(this) : null,
                FromMerchant = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionAppMerchant(this) : null,
                Merchant = checkToken ? this.GetCurrentMerchant() : null
            };
            this.MerchantUser = checkAuthorization ? this.GetCurrentMerchUser() : null;
        }

        return this.Terminal;
    }

    private IMerchantUser GetCurrentMerchUser()
    {
        object value = null;
        this.HttpContext.Items.TryGetValue("__current_merch_user", out value);
        if (value == null)
        {
            Session.SessionMerchUser sessMerchUser = this.GetSessionData<Session.SessionMerchUser>();
            // An empty OwnerMerchKey or Key returns null without caching, so the session is read
            // again on the next call.
            if (sessMerchUser == null || string.IsNullOrEmpty(sessMerchUser.OwnerMerchKey) || string.IsNullOrEmpty(sessMerchUser.Key))
            {
                return null;
            }

            value = this.GetMerchantUserAsync(sessMerchUser.OwnerMerchKey, sessMerchUser.Key).Result;
            this.HttpContext.Items.TryAdd("__current_merch_user", value);
        }
        return (IMerchantUser)value;
    }

    private IMerchant GetCurrentMerchant()
    {
        return this.HttpContext.GetCurrentMerchantByMerchUser();
    }
}
