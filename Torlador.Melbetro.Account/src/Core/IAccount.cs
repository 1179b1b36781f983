/*
 * Describes the account record that the account services create and look up. It has a read-only
 * numeric id and string key, plus settable merchant, login and contact identifiers, a status, and
 * last-login app, IP and time.
 */
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Account.Core
{
    public interface IAccount
    {
        long Id { get; }
        string Key { get; }
        string MerchKey { get; set; }
        string UnionCode { get; set; }
        string LoginName { get; set; }
        string PhoneNumber { get; set; }
        string Email { get; set; }
        string WxUnionId { get; set; }
        string WxOpenId { get; set; }
        int Status { get; set; }
        string LastUnionAppId { get; set; }
        string LastIp { get; set; }
        long LastTime { get; set; }
    }
}
