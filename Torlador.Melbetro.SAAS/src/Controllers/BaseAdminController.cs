/*
 * Abstract controller base that builds one admin-user request terminal per controller instance and
 * resolves the signed-in admin user. InitialTerminal passes the session only when a token is
 * checked, and fills the union app, merchant and AdminUser only when authorization is checked.
 * GetCurrentAdminUser looks in HttpContext.Items first, then reads the session's admin key and
 * asks the mission SDK service through GetAdminUser.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.Controllers;

public abstract class BaseAdminController : SAASController
{
    private Entities.AdminUserTerminal _terminal;   //不允许修改

    protected IAdminUser AdminUser { get; private set; }

    protected Terminals.IAdminUserTerminal Terminal => _terminal;

    protected override WebApi.Core.IRequestTerminal InitialTerminal(WebApi.Action.IApiService apiService, bool checkToken, bool checkAuthorization)
    {
        // Later calls return the first terminal, so the flags from the first call decide its
        // contents.
        if (_terminal == null)
        {
            _terminal = new Entities.AdminUserTerminal(apiService, checkToken ? this.GetSession() : null, base.GetClientInfo(), checkToken, checkAuthorization);
            _terminal.FromUnionApp = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionApp(this) : null;
            _terminal.FromMerchant = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionAppMerchant(this) : null;
            this.AdminUser = checkAuthorization ? this.GetCurrentAdminUser() : null;
        }

        return _terminal;
    }

    protected IAdminUser GetCurrentAdminUser()
    {
        object value = null;
        this.HttpContext.Items.TryGetValue("__current_admin_user", out value);
        if (value == null)
        {
            Session.SessionAdminUser sessAdmin = this.GetSessionData<Session.SessionAdminUser>();
            if (sessAdmin == null || string.IsNullOrEmpty(sessAdmin.Key))
            {
                return null;
            }

            // A null result is also stored, but the check above treats it as absent, so a failed
            // lookup is retried on the next call.
            value = this.GetAdminUser(sessAdmin.Key).Result;
            this.HttpContext.Items.TryAdd("__current_admin_user", value);
        }
        return (IAdminUser)value;
    }

    protected async Task<IAdminUser> GetAdminUser(string key)
    {
        IMissionSDKService service = Containers.ServicesContainer.GetService<IMissionSDKService>(null);
        if (service == null)
            return null;

        return await service.GetAdminUserAsync(key);
    }
}
