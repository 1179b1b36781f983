/*
 * Contract for looking up a system user by key.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Admin.Core
{
    public interface ISystemUserService : IService
    {
        ISysUser GetSysUser(string key);
    }
}
