using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 开放应用的授权信息
    /// </summary>
    public interface IUnionAppAuth
    {
        /// <summary>
        /// 上次更新时间
        /// </summary>
        long LastUpdateTime { get; set; }
        /// <summary>
        /// Key
        /// </summary>
        string Key { get; set; }
        /// <summary>
        /// 商户Id
        /// </summary>
        long MerchId { get; set; }
        /// <summary>
        /// UnionAppKey
        /// </summary>
        string UnionAppId { get; set; }
        /// <summary>
        /// 授权类型
        /// </summary>
        string AuthorizationType { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        string AuthorizationCode { get; set; }
        /// <summary>
        /// 授权的结果
        /// </summary>
        UnionAppAuthorizationResult ResultStatus { get; set; }
        /// <summary>
        /// 授权访问的等级
        /// </summary>
        ApiAccessLevel AccessLevel { get; set; }
        /// <summary>
        /// 授权请求访问的Host
        /// </summary>
        string AuthAccessHost { get; }
        /// <summary>
        /// 授权访问的开始时间
        /// </summary>
        int StartTime { get; set; }
        /// <summary>
        /// 授权访问的结束时间
        /// </summary>
        int EndTime { get; set; }
        /// <summary>
        /// 是否启用IP访问控制
        /// </summary>
        bool CheckIp { get; set; }
        /// <summary>
        /// 授权访问的IP列表, 逗号分割
        /// </summary>
        string IpList { get; set; }
        /// <summary>
        /// 授权控制的Api列表, 逗号分割
        /// </summary>
        string ApiAuthList { get; set; }
        /// <summary>
        /// 是否启用API访问控制
        /// </summary>
        bool CheckController { get; set; }
    }
}
