using System.Security.Cryptography;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// 微信公众号配置
    /// </summary>
    public interface IWechatConfig
    {
        /// <summary>
        /// OpenKey（EncodingAESKey）
        /// </summary>
        string OpenKey { get; set; }

        /// <summary>
        /// OpenToken
        /// </summary>
        string OpenToken { get; set; }

        /// <summary>
        /// OriginalId
        /// </summary>
        string OriginalId { get; set; }

        /// <summary>
        /// 公众号AppId
        /// </summary>
        string AppId { get; set; }

        /// <summary>
        /// 公众号名称
        /// </summary>
        string AppName { get; set; }

        /// <summary>
        /// 公众号密钥
        /// </summary>
        string AppKey { get; set; }

        /// <summary>
        /// 应用类型
        /// </summary>
        AppType AppType { get; set; }

        /// <summary>
        /// 证书密码
        /// </summary>
        string CertPwd { get; set; }

        /// <summary>
        /// 证书路径
        /// </summary>
        string CertUrl { get; set; }

        /// <summary>
        /// 微信支付商户ID
        /// </summary>
        string MerchId { get; set; }        

        /// <summary>
        /// 微信支付key
        /// </summary>
        string PayKey { get; set; }

        /// <summary>
        /// 授权AppId
        /// </summary>
        string AgentId { get; set; }

        /// <summary>
        /// 授权AppKey
        /// </summary>
        string AgentKey { get; set; }

        /// <summary>
        /// 配置状态：0禁用，1启用
        /// </summary>
        int Status { get; set; }
    }

    /// <summary>
    /// 微信应用类型
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// The values are set explicitly, so each member keeps its integer if members are added or
        /// reordered. Any code or stored data that compares the number depends on this.
        /// </summary>
        ServiceMp=0,
        SubscribeMp=1,
        /// <summary>
        /// A new type should take the next unused number, not reuse an existing one.
        /// </summary>
        App=2
    }
}
