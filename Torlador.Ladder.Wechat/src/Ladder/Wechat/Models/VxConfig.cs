using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;
using Torlador.Ladder.Wechat.Core;
using System;
using System.ComponentModel;

namespace Torlador.Ladder.Wechat.Models
{
    /// <summary>
    /// Stored WeChat app configuration in vx_config, keyed by id. It holds the app's credentials,
    /// merchant pay settings, agent credentials and certificate details.
    /// </summary>
    [Serializable, Table("微信小程序配置", "vx_config", "id")]
    public class VxConfig : BizObjectBase, IWechatModel, IWechatConfig
    {
        [StringType("open_token", "公众平台Token", 20, 50), DisplayName("公众平台Token")]
        public string OpenToken { get; set; }

        [StringType("open_key", "公众平台Token", 21, 200), DisplayName("公众平台Key")]
        public string OpenKey { get; set; }

        [StringType("original_id", "原始ID", 22, 50), DisplayName("原始ID")]
        public string OriginalId { get; set; }

        [StringType("app_name", "名称", 24, 100), DisplayName("名称")]
        public string AppName { get; set; }

        /// <summary>
        /// AppId is the value WxBaseController passes to GetWechatConfigByAppId.
        /// </summary>
        [StringType("app_id", "小程序Id", 26, 50), DisplayName("小程序Id")]
        public string AppId { get; set; }

        [StringType("app_key", "小程序Key", 28, 200), DisplayName("小程序Key")]
        public string AppKey { get; set; }

        /// <summary>
        /// 获取或设置类型
        /// </summary>
        [IntegerType("app_type", "类型", 42), DisplayName("类型")]
        public AppType AppType { get; set; }

        [StringType("merch_id", "微信商户号", 30, 50), DisplayName("微信商户号")]
        public string MerchId { get; set; }

        /// <summary>
        /// The merchant pay key is held here next to MerchId.
        /// </summary>
        [StringType("pay_key", "商户支付key", 32, 200), DisplayName("商户支付key")]
        public string PayKey { get; set; }

        /// <summary>
        /// AgentId and AgentKey are what WxApiController sends to the external login service in
        /// place of its defaults.
        /// </summary>
        [StringType("agent_id", "认证代理Id", 34, 50), DisplayName("认证代理Id")]
        public string AgentId { get; set; }

        [StringType("agent_key", "认证代理Key", 36, 200), DisplayName("认证代理Key")]
        public string AgentKey { get; set; }

        /// <summary>
        /// CertUrl and CertPwd hold the certificate location and its password as plain strings.
        /// </summary>
        [StringType("cert_url", "证书位置", 38, 200), DisplayName("证书位置")]
        public string CertUrl { get; set; }

        [StringType("cert_pwd", "证书密码", 40, 100), DisplayName("证书密码")]
        public string CertPwd { get; set; }

        [IntegerType("status", "状态", 42), DisplayName("状态")]
        public int Status { get; set; }
    }
}
