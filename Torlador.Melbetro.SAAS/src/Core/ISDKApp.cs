using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SDK应用接口
    /// </summary>
    public interface ISDKApp
    {
        /// <summary>
        /// Id
        /// </summary>
        long Id { get; }
        /// <summary>
        /// Key类型为guid(32)，
        /// 使用此对象创建的商户都是唯一对此标识
        /// </summary>
        string Key { get; }
        /// <summary>
        /// 归属的商户标识
        /// </summary>
        string MerchKey { get; }
        /// <summary>
        /// SDK类型的全名称
        /// </summary>
        string SDKFullName { get; }
        /// <summary>
        /// SDK名称，简短描述
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 语言代码，SDK标示与指定语言文件相关的名称及密钥
        /// </summary>
        LangCode Lang { get; }
        /// <summary>
        /// 接入等级
        /// </summary>
        int AccessLevel { get; }
        /// <summary>
        /// 用于验证的ClientId，通讯密钥
        /// </summary>
        string ClientId { get; }
        /// <summary>
        /// 有效时间
        /// </summary>
        int StartTime { get; }
        /// <summary>
        ///  失效时间
        /// </summary>
        int EndTime { get; }
        /// <summary>
        /// 状态
        /// </summary>
        UnionAppStatus Status { get; }
        /// <summary>
        /// 是否启用IP访问控制
        /// </summary>
        bool CheckIp { get; }
        /// <summary>
        /// 是否启用API访问控制
        /// </summary>
        bool CheckController { get; }
        /// <summary>
        /// 授权访问的IP列表, 逗号分割
        /// </summary>
        string[] IpList { get; }
        /// <summary>
        /// 授权控制的Api列表, 逗号分割
        /// </summary>
        string[] AuthControllers { get; }
    }
}
