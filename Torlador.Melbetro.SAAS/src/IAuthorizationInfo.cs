/*
 * Read-only authorization data made up of a code, a type and a client id.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface IAuthorizationInfo
    {
        string Code { get; }
        string Type { get; }
        string ClientId { get; }
    }
}
