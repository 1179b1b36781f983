using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Terminals
{
    /// <summary>
    /// 请求终端
    /// </summary>
    public interface ISessionRequestTerminal : ISAASRequestTerminal
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        long UserId { get; }

        /// <summary>
        /// 用户Id
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// 用户公开Key，可暴露给外部
        /// </summary>
        string UserKey { get; }

    }
}
