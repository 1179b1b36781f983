/*
 * Resolves an SDK reference by client type, and system users by key or by clientId plus openId.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;

namespace Torlador.Melbetro.Admin.Core
{
    public interface IAdminAdapterService : IService
    {
        ISDKReference GetSDKReference(Type clientType);

        ISysUser GetSysUser(string key);

        ISysUser GetSysUser(string clientId, string openId);
    }
}
