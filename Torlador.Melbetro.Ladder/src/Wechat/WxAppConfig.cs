using System;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.Core;
using System.Web;
using System.ComponentModel;

using Torlador.Melbetro.ORM.ClassModel;

using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// 微信配置
    /// </summary>
    [Table("微信小程序配置", "cfg_wechat_app", "id")]
    [Serializable]
    public class WxAppConfig : BizObjectBase, ILadderModel
    {
        /// <summary>
        /// 公众平台token
        /// </summary>
        [StringType("open_token", "公众平台Token",20, 50)]
        [DisplayName("公众平台Token")]
        public string OpenToken { get; set; }
        /// <summary>
        /// 公众平台秘钥
        /// </summary>
        [StringType("open_key", "公众平台Token", 21, 200)]
        [DisplayName("公众平台Key")]
        public string OpenKey { get; set; }
        /// <summary>
        /// 微信公众平台原始ID
        /// </summary>
        [StringType("original_id", "原始ID", 22, 50)]
        [DisplayName("原始ID")]
        public string OriginalId { get; set; }


        /// <summary>
        /// 名称
        /// </summary>
        [StringType("wxapp_name", "名称",24, 100)]
        [DisplayName("名称")]
        public string WxAppName { get; set; }
        
        /// <summary>
        /// 微信应用Id:AppId,小程序、或公众号或开发平台.
        /// </summary>
        [StringType("wxapp_id", "小程序Id", 26, 50)]
        [DisplayName("小程序Id")]
        public string WxAppId { get; set; }
        /// <summary>
        /// 应用Key：AppSecret
        /// </summary>
        [StringType("wxapp_key", "小程序Key", 28, 200)]
        [DisplayName("小程序Key")]
        public string WxAppKey { get; set; }

        /// <summary>
        /// 微信商户号
        /// </summary>
        [StringType("merch_id", "微信商户号", 30, 50)]
        [DisplayName("微信商户号")]
        public string MerchId { get; set; }
        /// <summary>
        /// 微信商户支付key:API密匙
        /// </summary>
        [StringType("merch_key", "商户支付key", 32, 200)]
        [DisplayName("商户支付key")]
        public string MerchKey { get; set; }


        /// <summary>
        /// 认证代理Id
        /// </summary>
        [StringType("agent_id", "认证代理Id", 34, 50)]
        [DisplayName("认证代理Id")]
        public string AgentId { get; set; }
        /// <summary>
        /// 认证代理Key
        /// </summary>
        [StringType("agent_key", "认证代理Key", 36, 200)]
        [DisplayName("认证代理Key")]
        public string AgentKey { get; set; }


        /// <summary>
        /// 证书文件路径
        /// </summary>
        [StringType("cert_url", "证书位置", 38, 200)]
        [DisplayName("证书位置")]
        public string CertUrl { get; set; }
        /// <summary>
        /// 证书密码
        /// </summary>
        [StringType("cert_pwd", "证书密码", 40, 100)]
        [DisplayName("证书密码")]
        public string CertPwd { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [StringType("status", "状态", 42, 200,"Normal")]
        [DisplayName("状态")]
        public WxStatus Status { get; set; }

    }
}
