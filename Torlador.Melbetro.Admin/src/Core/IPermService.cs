/*
 * Internal permission contract: adds a Role, enabled by default with orgId 0, and returns a role's
 * menu entries as JsonObjects.
 */
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.Admin.Core
{
    internal interface IPermService : IService
    {
        Role AddRole(string name, string desc = "", bool enable = true, long orgId = 0);

        JsonObject[] GetMenuList(Role role);
    }
}
