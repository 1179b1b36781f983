using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// Union应用授权表
    /// </summary>
    public interface IUnionAppAuth
    {
        /// <summary>
        /// 缓存版本号
        /// </summary>
        long LastUpdateTime { get; set; }

        /// <summary>
        /// 授权公开Key
        /// </summary>
        string Key { set; get; }

        /// <summary>
        /// 集团商户标识
        /// </summary>
        long MerchId { set; get; }

        /// <summary>
        /// Union应用标识
        /// </summary>
        string UnionAppId { set; get; }

        /// <summary>
        /// 授权类型
        /// </summary>
        string AuthorizationType { set; get; }

        /// <summary>
        /// 授权码
        /// </summary>
        string AuthorizationCode { set; get; }

        /// <summary>
        /// 授权审核状态
        /// </summary>
        UnionAppAuthorizationResult ResultStatus { set; get; }

        /// <summary>
        /// 授权访问级别
        /// </summary>
        ApiAccessLevel AccessLevel { set; get; }

        /// <summary>
        /// 授权访问的URL地址
        /// </summary>
        string AuthAccessHost { get; }

        /// <summary>
        /// 商户开通产品的时间戳
        /// </summary>
        int StartTime { set; get; }

        /// <summary>
        /// 商户产品授权过期的时间戳，为 0 时则永不过期
        /// </summary>
        int EndTime { set; get; }

        /// <summary>
        /// 启用IP授权
        /// </summary>
        bool CheckIp { set; get; }

        /// <summary>
        /// IP授权列表
        /// </summary>
        string IpList { set; get; }

        /// <summary>
        /// 启用Api授权
        /// </summary>
        bool CheckController { set; get; }

        /// <summary>
        /// API授权列表
        /// </summary>
        string ApiAuthList { get; set; }

    }
}
