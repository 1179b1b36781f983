/*
 * Read-only contract exposing a success flag, a message and three string identifiers.
 */
namespace Torlador.Melbetro.SAAS.Exchange
{
    public interface IAddMemberResult
    {
        bool Success { get; }

        string Message { get; }

        string Key { get; }

        string OpenId { get; }

        string Code { get; }
    }
}
