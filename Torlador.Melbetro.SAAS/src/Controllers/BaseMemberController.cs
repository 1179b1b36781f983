/*
 * Abstract controller base that builds one member request terminal per controller instance and
 * resolves the signed-in member and merchant. InitialTerminal passes the session and sets the
 * terminal's merchant, Member and Merchant only when a token is checked. It sets the union app and
 * its merchant only when authorization is checked. GetCurrentMember caches in HttpContext.Items
 * and otherwise loads the member by the session's merchant key and member key.
 */
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.SAAS.Extensions;

namespace Torlador.Melbetro.SAAS.Controllers;

public abstract class BaseMemberController : SAASController
{
    private Entities.MemberTerminal _terminal;   //不允许修改

    protected Terminals.IMemberTerminal Terminal => _terminal;

    protected IMember Member { get; private set; }
    protected IMerchant Merchant { get; private set; }

    protected override WebApi.Core.IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
    {
        if (_terminal == null)
        {
            _terminal = new Entities.MemberTerminal(apiService, (checkToken ? this.GetSession() : null), base.GetClientInfo(), checkToken, checkAuthorization);
            _terminal.FromUnionApp = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionApp(this) : null;
            _terminal.FromMerchant = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionAppMerchant(this) : null;
            _terminal.Merchant = checkToken ? this.GetCurrentMerchant() : null;
            this.Member = checkToken ? this.GetCurrentMember() : null;
            // GetCurrentMerchant runs a second time here, so the terminal's Merchant and this
            // property come from two separate HttpContext lookups.
            this.Merchant = checkToken ? this.GetCurrentMerchant() : null;
        }

        return _terminal;
    }

    private IMember GetCurrentMember()
    {
        object value = null;
        this.HttpContext.Items.TryGetValue("__current_member", out value);
        if (value == null)
        {
            Session.SessionMember sessMember = this.GetSessionData<Session.SessionMember>();
            // Both keys are required: a session with a member Key but an empty MerchKey returns
            // null, and nothing is cached.
            if (sessMember == null || string.IsNullOrEmpty(sessMember.MerchKey) || string.IsNullOrEmpty(sessMember.Key))
            {
                return null;
            }

            value = this.GetMemberAsync(sessMember.MerchKey, sessMember.Key).Result;
            this.HttpContext.Items.TryAdd("__current_member", value);
        }
        return (IMember)value;
    }

    private IMerchant GetCurrentMerchant()
    {
        return this.HttpContext.GetCurrentMerchantByMember();
    }
}
