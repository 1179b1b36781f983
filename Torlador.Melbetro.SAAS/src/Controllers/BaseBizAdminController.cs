/*
 * Abstract business-controller base that builds one admin-user request terminal per controller
 * instance and resolves the signed-in admin user. InitialTerminal passes the session only when a
 * token is checked. It fills the terminal's union app and merchant and the public UnionApp only
 * when authorization is checked, and loads AdminUser whenever a token is checked.
 * GetCurrentAdminUser tries HttpContext.Items, then the session's admin key, then the mission SDK
 * service through GetAdminUser.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.Controllers;

public abstract class BaseBizAdminController : WebApi.BizBaseController
{
    private Entities.AdminUserTerminal _terminal;   //不允许修改

    public UnionApp.IUnionApp UnionApp { get; private set; }

    protected Terminals.IAdminUserTerminal Terminal => _terminal;

    protected IAdminUser AdminUser { get; private set; }

    protected override WebApi.Core.IRequestTerminal InitialTerminal(WebApi.Action.IApiService apiService, bool checkToken, bool checkAuthorization)
    {
        if (_terminal == null)
        {
            _terminal = new Entities.AdminUserTerminal(apiService, (checkToken ? this.GetSession() : null), base.GetClientInfo(), checkToken, checkAuthorization);
            _terminal.FromUnionApp = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionApp(this) : null;
            _terminal.FromMerchant = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionAppMerchant(this) : null;
            this.UnionApp = checkAuthorization ? Extensions.BaseControllerExtensions.GetCurrentUnionApp(this) : null;
            // The admin user depends on checkToken, not checkAuthorization, so checkToken true
            // with checkAuthorization false still yields AdminUser while UnionApp stays null.
            this.AdminUser = checkToken ? this.GetCurrentAdminUser() : null;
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
                // Nothing is cached when the session lacks an admin record or its Key is empty, so
                // every call repeats the session read.
                return null;
            }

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
