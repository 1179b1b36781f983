using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.OSS;

namespace Torlador.PelroLix.UnionApp
{
    public interface IWebApp
    {
        /// <summary>
        /// LastUpdateTime is the only settable member here.
        /// </summary>
        long LastUpdateTime { get; set; }
        long Id { get; }
        string Key { get; }
        string MerchKey { get; }
        string ClientId { get; }
        string Name { get; }
        string SiteNo { get; }
        LangCode Lang { get; }
        string ShortName { get; }
        string Logo { get; }
        int AccessLevel { get; }
        UnionAppStatus Status { get; }
        string AuthDomain { get; }
        string TemplateKey { get; }
        int StartTime { get; }
        int EndTime { get; }
        string Version { get; }
        long PublishTime { get; }
        bool CDNEnabled { get; }
        string GlobalJs { get; }
        string Copyright { get; }
        OssServiceCode OssProvider { get; }
        string BucketKey { get; }
        bool CheckIp { get; }
        bool CheckController { get; }
        string[] IpList { get; }
        string[] AuthControllers { get; }
    }
}
