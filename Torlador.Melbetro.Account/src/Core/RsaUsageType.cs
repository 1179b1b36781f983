/*
 * Purpose of an RSA key pair: request, response or internal use.
 */
namespace Torlador.Melbetro.Account.Core
{
    internal enum RsaUsageType
    {
        ForRequest=0,
        ForResponse=1,
        ForInner=2
    }
}
