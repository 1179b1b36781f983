/*
 * Contract for a Wx MP record; it carries both a UnionAppId and a WxAppId, and as with IWxApp only
 * LastUpdateTime is settable.
 */
using Torlador.Melbetro.Core;

namespace Torlador.PelroLix.UnionApp
{
    public interface IWxMp
    {
        long LastUpdateTime { get; set; }
        long Id { get; }
        string Key { get; }
        string MerchKey { get; }
        string UnionAppId { get; }
        string WxAppId { get; }
        int AccessLevel { get; }
        string ClientId { get; }
        string Name { get; }
        LangCode Lang { get; }
        UnionAppStatus Status { get; }
        int StartTime { get; }
        int EndTime { get; }
        bool CheckIp { get; }
        bool CheckController { get; }
        string[] IpList { get; }
        string[] AuthControllers { get; }
    }
}
