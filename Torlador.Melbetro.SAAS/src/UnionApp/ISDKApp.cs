using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// SDK Web 应用配置
    /// </summary>
    public interface ISDKApp
    {
        /// <summary>
        /// 标识ID
        /// </summary>
        long Id { get; }

        /// <summary>
        /// 跨应用场景公开码
        /// </summary>
        string Key { get; }

        /// <summary>
        /// 商户标识
        /// </summary>
        string MerchKey { get; }

        /// <summary>
        /// UnionAppId
        /// </summary>
        string UnionAppId { get; }

        /// <summary>
        /// SDK 访问命名空间
        /// </summary>
        string SDKFullName { get; }

        /// <summary>
        /// 应用名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 应用语言
        /// </summary>
        LangCode Lang { get; }

        /// <summary>
        /// 授权访问级别
        /// </summary>
        int AccessLevel { get; }

        /// <summary>
        /// 客户端ID
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// 商户开通产品的时间戳
        /// </summary>
        int StartTime { get; }

        /// <summary>
        /// 商户产品授权过期的时间戳，为 0 时则永不过期
        /// </summary>
        int EndTime { get; }

        /// <summary>
        /// Union授权状态
        /// </summary>
        UnionAppStatus Status { get; }

        /// <summary>
        /// 是否开启接口白名单
        /// </summary>
        bool CheckIp { get; }

        /// <summary>
        /// 是否开启接口授权
        /// </summary>
        bool CheckController { get; }

        /// <summary>
        /// 接口白名单 IP
        /// </summary>
        string[] IpList { get; }

        /// <summary>
        /// 控制器授权列表
        /// </summary>
        string[] AuthControllers { get; }
    }
}
