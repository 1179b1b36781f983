/*
 * Extends ISAASRequestTerminal with two get-only members, a UserKey string and an IAdminUser,
 * which implementers supply and consumers cannot reassign.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 管理员用户
    /// </summary>
    public interface IAdminUserTerminal : ISAASRequestTerminal
    {
        /// <summary>
        /// 用户 Key
        /// </summary>
        string UserKey { get; }

        IAdminUser AdminUser { get; }

    }
}
