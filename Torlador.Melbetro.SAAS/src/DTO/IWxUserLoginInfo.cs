/*
 * Login identity for a user, made of WxOpenId, WxUnionId and UnionAppId.
 */
namespace Torlador.Melbetro.SAAS.DTO
{
    public interface IWxUserLoginInfo
    {
        string WxOpenId { get; }
        string WxUnionId { get; }
        string UnionAppId { get; }
    }
}
