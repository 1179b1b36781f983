using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// Union应用（管理应用服务）
    /// </summary>
    public interface IUnionApp
    {
        /// <summary>
        /// Union应用唯一编码
        /// </summary>
        string Key { get; }

        /// <summary>
        /// 缓存版本
        /// </summary>
        long LastUpdateTime { get; set; }

        /// <summary>
        /// 商户标识
        /// </summary>
        string MerchKey { get; }

        /// <summary>
        /// 外部开发AppId
        /// </summary>
        string UnionAppId { get; }

        /// <summary>
        /// Union应用名称
        /// </summary>
        string UnionAppName { get; }

        /// <summary>
        /// 应用短名称（产品名）
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// 应用Logo
        /// </summary>
        string Logo { get; }

        /// <summary>
        /// 应用类型
        /// </summary>
        UnionAppType UnionAppType { get; }

        /// <summary>
        /// 应用访问级别
        /// </summary>
        ApiAccessLevel AccessLevel { get; }

        /// <summary>
        /// 应用语言
        /// </summary>
        LangCode Lang { get; }

        /// <summary>
        /// 授权过期时间戳（为 0 时永不过期）
        /// </summary>
        int ExpireAt { get; }

        /// <summary>
        /// UnionApp应用授权状态
        /// </summary>
        UnionAppStatus Status { get; }

        /// <summary>
        /// 是否已关闭
        /// </summary>
        bool IsClosed { get; }
    }
}
