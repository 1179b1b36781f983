using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;

namespace Server.Account
{
    /// <summary>
    /// A client app of this program, as the settings list it (Account:ClientApps). The SAAS part (023), which keeps
    /// the client apps of a platform, is not in the build; the Account plug-in (010) looks apps up through the adapter.
    /// </summary>
    public class ClientApp : IRequestClientApp
    {
        public string Key { get; set; } = "";
        public string MerchKey { get; set; } = "";
        public string AppId { get; set; } = "";
        public string AppName { get; set; } = "";
        public ClientAppType AppType { get; set; }
        public int AppStatus { get; set; }
        public LangCode Lang { get; set; } = LangCode.zh_CN;
        public ApiAccessLevel AccessLevel { get; set; } = ApiAccessLevel.Public;
        public string RecordNumber { get; set; } = "";
        public long LastUpdateTime { get; set; }
        public int ExpireAt { get; set; }
    }
}
