/*
 * Extends ITerminal with RequestId and DataOwner, hiding ClientInfo with an IRequestClientInfo.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IRequestTerminal : ITerminal
    {
        string RequestId { get; }

        new IRequestClientInfo ClientInfo { get; }
        IDataOwner DataOwner { get; }
        
    }
}
