/*
 * Client app extended with a union app id, name and status.
 */
using Torlador.Melbetro.SAAS;

namespace Torlador.PelroLix.UnionApp
{
    public interface IUnionApp : IClientApp
    {
        string UnionAppId { get; }
        string UnionAppName { get; }
        UnionAppStatus Status { get; }
    }
}
