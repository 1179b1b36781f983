using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// 微信公众号
    /// </summary>
    public interface IWxMp
    {
        /// <summary>
        /// 缓存版本
        /// </summary>
        long LastUpdateTime { get; set; }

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
        /// 微信AppId
        /// </summary>
        string WxAppId { get; }

        /// <summary>
        /// 访问级别
        /// </summary>
        int AccessLevel { get; }

        /// <summary>
        /// 客户端ID
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// 应用名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 应用语言
        /// </summary>
        LangCode Lang { get; }

        /// <summary>
        /// 授权状态
        /// </summary>
        UnionAppStatus Status { get; }

        /// <summary>
        /// 开始时间戳
        /// </summary>
        int StartTime { get; }

        /// <summary>
        /// 结束时间戳
        /// </summary>
        int EndTime { get; }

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
