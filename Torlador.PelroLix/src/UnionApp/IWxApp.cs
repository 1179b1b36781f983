/*
 * Contract for a Wx app, keyed by WxAppId, with access level, validity, status and IP and
 * controller check members like the other app contracts; only LastUpdateTime can be set.
 */
using Torlador.Melbetro.Core;

namespace Torlador.PelroLix.UnionApp
{
    public interface IWxApp
    {
        long Id { get; }
        string Key { get; }
        string MerchKey { get; }
        string WxAppId { get; }
        int AccessLevel { get; }
        string ClientId { get; }
        string Name { get; }
        LangCode Lang { get; }
        long LastUpdateTime { get; set; }
        UnionAppStatus Status { get; }
        int StartTime { get; }
        int EndTime { get; }
        bool CheckIp { get; }
        bool CheckController { get; }
        string[] IpList { get; }
        string[] AuthControllers { get; }
    }
}
