using System;
using Torlador.Melbetro.Web.Service;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 启动配置回调：WebApplication.Initial 在后台任务中先调用它，再加载插件。
    /// </summary>
    public delegate void ApplicationInitial();

    /// <summary>
    /// API服务设置（ApiServiceAttribute、ApiDescription）
    /// </summary>
    public interface IApiService
    {
        ServiceAccessLevel Level { get; }
        string Description { get; }
        bool CheckSession { get; }
        bool ApiLogEnable { get; }
        bool InThread { get; }
        string EncryptKey { get; }
        string EncryptHandler { get; }
    }

    /// <summary>
    /// API描述（GetDes、GetApiList）
    /// </summary>
    public interface IApiDescription : IApiService
    {
        string TypeName { get; }
        string Url { get; }
        string ServiceName { get; }
        IPramaRule[] PramaRuleList { get; }
        bool EnableSession { get; }
        bool IsWebMethod { get; }
    }

    /// <summary>
    /// 参数规则（PramaRuleAttribute）
    /// </summary>
    public interface IPramaRule
    {
        string PramaName { get; set; }
        string PramaNameCN { get; set; }
        string RegularExpress { get; set; }
        bool NotEmpty { get; set; }
        object DefauleValue { get; set; }
        double Min { get; set; }
        double Max { get; set; }
        PramaValueType ValueType { get; }
        Type TargetType { get; }
        void Validate(object value);
    }

    /// <summary>
    /// 会话（Session：运行时缓存；DBMemorySessionModel：数据库内存表）
    /// </summary>
    public interface ISession
    {
        string Key { get; }
        string Group { get; set; }
        string UserId { get; set; }
        string DataType { get; set; }
        DateTime ExpireAt { get; set; }
        TimeSpan TimeSpan { get; set; }
        DateTime CreateTime { get; }
        DateTime ModifyTime { get; set; }
        string ClientIP { get; set; }
        string Host { get; set; }
        T GetData<T>();
    }

    /// <summary>
    /// 会话缓存服务（SessionContainer 经 ServicesContainer 取得）
    /// </summary>
    public interface ISessionCacheService : IService
    {
        Type CacheProvider { get; }
        ISession Add(string key, string userId, object data, string clientIP, string host, string referer, string userAgent, int minutes = 30);
        ISession Add(string key, string userId, object data, string clientIP, string host, string referer, string userAgent, TimeSpan timeSpan);
        ISession Get(string key);
        void Remove(string key);
        void RemoveAll();
        ISession[] GetList();
    }
}

namespace Torlador.Melbetro.Web.Service
{
    /// <summary>
    /// API访问级别（位标志：BaseHttpHandler 以 NeedPermssion 位判断是否检查权限）
    /// </summary>
    [Flags]
    public enum ServiceAccessLevel
    {
        [Attributes.Text("公共访问")]
        Public = 0,
        [Attributes.Text("需要权限")]
        NeedPermssion = 1,
        [Attributes.Text("定制")]
        Customized = 2,
        [Attributes.Text("管理员且需要权限")]
        AdminAndPermssion = 4 | NeedPermssion,
        // the older DB job scheduler's (015) list action: callers from a web site or an app client
        [Attributes.Text("网站")]
        WebSite = 8,
        [Attributes.Text("应用客户端")]
        AppClient = 16
    }

    /// <summary>
    /// 服务绑定IP（ServiceBindIPAttribute）
    /// </summary>
    public interface IServiceBindIP
    {
        bool Validate(string appId, string appToken, string ip);
    }

    /// <summary>
    /// 服务跨域（ServiceCrossDomainAttribute）
    /// </summary>
    public interface IServiceCrossDomain
    {
        bool Validate(string appId, string appToken, string fromUrl);
    }
}
