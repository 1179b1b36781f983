/*
 * WeChat identity decoded from a user code: OpenId, UnionId and the app id.
 */
namespace Torlador.Melbetro.Account.Core
{
    public interface IWxUserLoginInfo
    {
        string WxOpenId { get; }
        string WxUnionId { get; }
        string UnionAppId { get;}
    }
}
