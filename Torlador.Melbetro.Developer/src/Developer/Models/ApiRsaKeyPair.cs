/*
 * ApiRsaKeyPair stores one RSA key pair configuration in table dev_rsa_key_pair, with read access
 * through DevopsController. It is exposed to the rest of the system through IApiRsaKeyPair. The
 * fields that bind it to a caller are a client host key, a bound domain, a URL pattern and a
 * client IP. The key fields hold the private and public key text, their formats and a password for
 * the private key. The cryptographic settings default to a 2048-bit modulus, OAEP padding and
 * SHA256, so a new instance is usable without setting them. Most strings start as "", but
 * UrlPattner and ClientIp start as null. PrivateKey carries PropertyView(0), while PublicKey
 * carries ViewFlag.CanWrite. ExpireAt is a long column declared with length 13.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Attributes;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// API通讯安全密钥配置 |WEBAPI DESC|
    /// </summary>	
    [Serializable]
    [CURD(ModelCURDFlag.Read, typeof(Torlador.Melbetro.Developer.Controllers.DevopsController), false)]
    [Table("API通讯安全密钥配置", "dev_rsa_key_pair")]
    class ApiRsaKeyPair : BizObjectBase, IApiRsaKeyPair
    {
        #region 属性

        /// <summary>
        /// Satisfies IApiRsaKeyPair.Key by forwarding to this.Key. No Key is declared in this
        /// class, so the value comes from the base class. Because of the forwarding, the interface
        /// and the base object always report the same key, and no second copy is stored.
        /// </summary>
        string IApiRsaKeyPair.Key => this.Key;

        /// <summary>
        /// 客户端主机Key
        /// </summary>	
        [StringType("c_host_key", "客户端主机key", 24, 150)]
        public string ForClientHostKey { get; set; } = "";

        /// <summary>
        /// 用途标识
        /// </summary>
        [StringType("usage_type", "用途标识", 22, 50)]
        [Text("用途标识", LangCode.zh_CN)]
        public ApiRsaKeyUsageType UsageType { get; set; }

        /// <summary>
        /// 绑定域名
        /// </summary>
        [TextType("bind_dn", "请求域名", 26, 200)]
        [Text("请求域名", LangCode.zh_CN)]
        public string BindDomainName { get; set; } = "";

        /// <summary>
        /// 地址匹配
        /// </summary>
        [StringType("url_p", "地址匹配", 28, 100)]
        [Text("地址匹配", LangCode.zh_CN)]
        public string UrlPattner { get; set; }

        /// <summary>
        /// 授权访问的IP
        /// </summary>
        [StringType("client_ip", "授权访问的IP", 30, 100)]
        [Text("授权访问的IP", LangCode.zh_CN)]
        public string ClientIp { get; set; }

        /// <summary>
        /// 密钥密码（使用私钥解密时用）
        /// </summary>
        [StringType("priv_key_pwd", "私钥密码", 34, 50)]
        public string KeyPassword { get; set; } = "";

        /// <summary>
        /// 私钥
        /// </summary>
        [PropertyView(0)]
        [TextType("priv_key", "私钥", 32, 1000)]
        [Text("私钥", LangCode.zh_CN)]
        public string PrivateKey { get; set; } = "";

        /// <summary>
        /// 私钥格式
        /// </summary>
        [StringType("priv_key_f", "私钥格式", 36, 20)]
        public PrivateKeyFormat PrivateKeyFormat { get; set; }

        /// <summary>
        /// 公钥
        /// </summary>
        [PropertyView(ViewFlag.CanWrite)]
        [TextType("pub_key", "公钥", 38, 1000)]
        [Text("公钥", LangCode.zh_CN)]
        public string PublicKey { get; set; } = "";

        /// <summary>
        /// 公钥格式
        /// </summary>
        [StringType("pub_key_f", "公钥格式", 40, 20)]
        public PublicKeyFormat PublicKeyFormat { get; set; }

        /// <summary>
        /// 模数Number of Digits in the Modulus ( 1024 / 2048 / 3072 / 4096)
        /// </summary>
        [StringType("modulus_length", "模数位长度", 42, 10)]
        [Text("RSA模数位长度", LangCode.zh_CN)]
        public int ModulusLength { get; set; } = 2048;

        /// <summary>
        /// 填充算法（RSA Encryption Padding Mode）
        /// </summary>
        [StringType("algorithm", "加密填充算法", 44, 20)]
        [Text("加密填充算法", LangCode.zh_CN)]
        public RSAPaddingMode PaddingMode { get; set; } = RSAPaddingMode.OAEP;

        /// <summary>
        /// 哈希算法
        /// </summary>
        [StringType("hash_name", "哈希算法名称", 46, 20)]
        [Text("哈希算法名称", LangCode.zh_CN)]
        public RSAHashAlgorithmType HashAlgorithmName { get; set; } = RSAHashAlgorithmType.SHA256;

        /// <summary>
        /// 过期时间
        /// </summary>
        [IntegerType("expire_at", "过期时间", 48, 13)]
        [Text("过期时间", LangCode.zh_CN)]
        public long ExpireAt { get; set; }

        /// <summary>
        /// 已弃置
        /// </summary>			
        [IntegerType("is_abandoned", "已弃置", 50)]
        [Text("已弃置", LangCode.zh_CN)]
        public int IsAbandoned { get; set; }

        #endregion
    }
}
