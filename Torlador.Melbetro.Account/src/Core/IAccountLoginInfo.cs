/*
 * Read-only identity of a signed-in account: its key, merchant key, app id and OpenId.
 */
namespace Torlador.Melbetro.Account.Core
{
    public interface IAccountLoginInfo
    {
        string Key { get; }
        string MerchKey { get; }
        string UnionAppId { get; }
        string OpenId { get; }
    }
}
