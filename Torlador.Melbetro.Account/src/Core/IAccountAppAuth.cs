/*
 * An account's grant for one client app: account and merchant keys, OpenId and app id. Only the
 * app name is settable.
 */
namespace Torlador.Melbetro.Account.Core
{
    public interface IAccountAppAuth
    {
        string Key { get;  }
        string MerchKey { get;  }
        string OpenId { get; }
        string UnionAppId { get;  }
        string UnionAppName { get; set; }
    }
}
