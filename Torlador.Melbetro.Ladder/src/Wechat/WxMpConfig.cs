/*
 * Describes one stored official-account configuration. The Table attribute maps the class to
 * cfg_wechat_mp keyed by id, and each property's StringType attribute pairs it with a snake_case
 * name such as open_token and a caption. It holds the platform token and key, account id and key,
 * and the merchant, agent and certificate settings. Status is the enum WxStatus, declared with a
 * StringType whose extra argument is "Normal".
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.ORM.ClassModel;
using System;
using System.ComponentModel;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Marked Serializable, so every property, the keys and the certificate password included,
    /// travels with any serialized copy.
    /// </summary>
    [Serializable]
    [Table("微信公众号配置", "cfg_wechat_mp", "id")]
    public class WxMpConfig : BizObjectBase, ILadderModel
    {
        /// <summary>
        /// 公众平台Token
        /// </summary>
        [DisplayName("公众平台Token")]
        [StringType("open_token", "公众平台Token", 20, 50)]
        public string OpenToken { get; set; }

        /// <summary>
        /// 公众平台Key
        /// </summary>
        [DisplayName("公众平台Key")]
        [StringType("open_key", "公众平台Token", 21, 200)]
        public string OpenKey { get; set; }

        /// <summary>
        /// 原始ID
        /// </summary>
        [DisplayName("原始ID")]
        [StringType("original_id", "原始ID", 22, 50)]
        public string OriginalId { get; set; }

        /// <summary>
        /// 公众号名称
        /// </summary>
        [DisplayName("公众号名称")]
        [StringType("name", "公众号名称", 24, 100)]
        public string Name { get; set; }

        /// <summary>
        /// Unlike the neighbouring properties, AppId and AppKey carry no summary; their display
        /// names give them as the account's id and key.
        /// </summary>
        [DisplayName("公众号Id")]
        [StringType("app_id", "公众号Id", 26, 50)]
        public string AppId { get; set; }

        [DisplayName("公众号Key")]
        [StringType("app_key", "公众号Key", 28, 200)]
        public string AppKey { get; set; }

        /// <summary>
        /// 微信商户号
        /// </summary>
        [DisplayName("微信商户号")]
        [StringType("merch_id", "微信商户号", 30, 50)]
        public string MerchId { get; set; }

        /// <summary>
        /// 商户支付key
        /// </summary>
        [DisplayName("商户支付key")]
        [StringType("merch_key", "商户支付key", 32, 200)]
        public string MerchKey { get; set; }

        /// <summary>
        /// 认证代理Id
        /// </summary>
        [DisplayName("认证代理Id")]
        [StringType("agent_id", "认证代理Id", 34, 50)]
        public string AgentId { get; set; }

        /// <summary>
        /// 认证代理Key
        /// </summary>
        [DisplayName("认证代理Key")]
        [StringType("agent_key", "认证代理Key", 36, 200)]
        public string AgentKey { get; set; }

        /// <summary>
        /// 证书位置
        /// </summary>
        [DisplayName("证书位置")]
        [StringType("cert_url", "证书位置", 38, 200)]
        public string CertUrl { get; set; }

        /// <summary>
        /// 证书密码
        /// </summary>
        [DisplayName("证书密码")]
        [StringType("cert_pwd", "证书密码", 40, 100)]
        public string CertPwd { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DisplayName("状态")]
        [StringType("status", "状态", 42, 20, "Normal")]
        public WxStatus Status { get; set; }
    }
}
