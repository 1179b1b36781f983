using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Obroren
{
    /// <summary>
    /// 页面应用(模板所在的Obroren主机、版本及应用网关)
    /// </summary>
    public interface IObrorenWebApp
    {
        string AppName { get; }

        /// <summary>
        /// 应用所属商户
        /// </summary>
        string MerchKey { get; }

        string ObrorenHost { get; }
        string ObrorenPath { get; }
        string ObrorenVersion { get; }
        ObrorenEdition ObrorenEdition { get; }

        string Authorization { get; }
        ApiGatewayType GatewayType { get; }
        string GatewayEndpoint { get; set; }
        string StartupJsUrl { get; set; }
        string LogoUrl { get; }

        /// <summary>
        /// 备案号
        /// </summary>
        string RecordNumber { get; }
    }

    /// <summary>
    /// 页面描述
    /// </summary>
    public interface IObrorenPage
    {
        string HtmlFileName { get; }
        string PageConfig { get; }
        string PreloadImage { get; }
        string Title { get; }
        string Keywords { get; }
        string Description { get; }
        string SdkUrl { get; }
        string DataUrl { get; }
        string ClassName { get; }
        string MasterClassName { get; }
    }

    /// <summary>
    /// 基于模板的页面编译服务
    /// </summary>
    public interface INoCodeTemplatePageBuildService : IService
    {
        Task<string> PageRenderAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, IObrorenPage page, IMetaProperty pageOG);
        Task<string> JsSdkRenderAsync(IObrorenWebApp webapp, string file, JsonObject data);
        Task<string> ZenPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName);
        Task<string> HermitPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName);
        Task<string> MythsPageAsync(IObrorenWebApp webapp, IClientAppOwner appOwner, string className, string masterClassName);
    }
}

namespace Torlador.Melbetro.WebApi.Obroren
{
    /// <summary>
    /// Obroren版本
    /// </summary>
    public enum ObrorenEdition
    {
        Diamond = 0
    }
}

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 页面分享类型(Open Graph的og:type，Value为写入页面的值)
    /// </summary>
    public enum OgType
    {
        [Torlador.Melbetro.Attributes.Value("website")]
        Website = 0,
        [Torlador.Melbetro.Attributes.Value("article")]
        Article = 1,
        [Torlador.Melbetro.Attributes.Value("profile")]
        Profile = 2,
        [Torlador.Melbetro.Attributes.Value("book")]
        Book = 3,
        [Torlador.Melbetro.Attributes.Value("music.song")]
        Music = 4,
        [Torlador.Melbetro.Attributes.Value("video.movie")]
        Video = 5
    }
}
