using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Session;

namespace Torlador.Melbetro.SAAS.Terminals
{
    /// <summary>
    /// 管理端终端
    /// </summary>
    public interface IAdminUserTerminal : ISessionRequestTerminal
    {
        /// <summary>
        /// 管理端用户会话
        /// </summary>
        ISessionAdminUser AdminUser { get; }

    }
}
