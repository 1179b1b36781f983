/*
 * Read-only view of an SDK client app: identity, merchant key, language, access level, validity
 * times, status, and optional IP and controller checks with their lists.
 */
using Torlador.Melbetro.Core;

namespace Torlador.PelroLix.UnionApp
{
    public interface ISDKApp
    {
        long Id { get; }
        string Key { get; }
        string MerchKey { get; }
        string SDKFullName { get; }
        string Name { get; }
        LangCode Lang { get; }
        int AccessLevel { get; }
        string ClientId { get; }
        int StartTime { get; }
        int EndTime { get; }
        UnionAppStatus Status { get; }
        bool CheckIp { get; }
        bool CheckController { get; }
        string[] IpList { get; }
        string[] AuthControllers { get; }
    }
}
