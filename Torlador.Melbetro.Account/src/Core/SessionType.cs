/*
 * Which kind of user a session belongs to: admin, merchant user or member.
 */
namespace Torlador.Melbetro.Account.Core
{
    public enum SessionType
    {
        AdminSession = 0,
        MerchantUserSession=1,
        MemberSession=2
    }
}
