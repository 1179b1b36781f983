using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Obroren;

namespace Torlador.Melbetro.Developer.Entities
{
    /// <summary>
    /// 无代码页面所属的Web应用（域名绑定、Obroren模板主机、网关）
    /// </summary>
    public class ObrorenWebApp : IObrorenWebApp, IRequestClientApp
    {
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string Key { get; set; }
        public string MerchKey { get; set; }
        public string BindDomainName { get; set; }
        public string ObrorenHost { get; set; }
        public string ObrorenPath { get; set; }
        public string ObrorenVersion { get; set; }
        public ObrorenEdition ObrorenEdition { get; set; }
        public string Authorization { get; set; }
        public ApiGatewayType GatewayType { get; set; }
        public string GatewayEndpoint { get; set; }
        public string StartupJsUrl { get; set; }
        public string LogoUrl { get; set; }
        public string RecordNumber { get; set; }
        public ClientAppType AppType { get; set; }
        public int AppStatus { get; set; }
        public LangCode Lang { get; set; } = LangCode.zh_CN;
        public ApiAccessLevel AccessLevel { get; set; }
        public long LastUpdateTime { get; set; }
        public int ExpireAt { get; set; }
    }
}
