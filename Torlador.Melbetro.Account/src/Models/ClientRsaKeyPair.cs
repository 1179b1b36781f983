/*
 * Maps one stored RSA key pair to the account_rsa_key_pair table, exposed for reading and updating
 * only through the CURD attribute. Each row records its usage, key formats, owning client host,
 * the keys and key password, modulus length, algorithm names, an expiry and an abandoned flag. The
 * private key carries the Owner view flag and the public key Share. New rows default to a 2048-bit
 * modulus, RSA-OAEP and SHA-256.
 */
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Account.Models
{
    /// <summary>
    /// 通信安全客户端配置
    /// </summary>
    [WebApi.Attributes.CURD(Melbetro.Core.ModelCURDFlag.Read | Melbetro.Core.ModelCURDFlag.Update)]
    [Serializable()]
    [Table("API通讯安全密钥配置", "account_rsa_key_pair", "id", "key",ORM.BizModel.DeleteType.Default)]
    class ClientRsaKeyPair : ORM.BizModel.BizObjectBase
    {
        /// <summary>
        /// The usage enum is held in a string column, and the hosted cleanup passes ForRequest and
        /// ForResponse to RemoveExpiredObjects separately.
        /// </summary>
        [StringType("usage_type", "用途标识", 22, 50)]
        [Attributes.Text("用途标识")]
        public Core.RsaUsageType UsageType { get; set; }
        /// <summary>
        /// 私钥格式
        /// </summary>
        [StringType("priv_key_f", "私钥格式", 28, 20)]
        public Security.PrivateKeyFormat PrivateKeyFormat { get; set; }
        /// <summary>
        /// 公钥格式
        /// </summary>
        [StringType("pub_key_f", "公钥格式", 32, 20)]
        public Security.PublicKeyFormat PublicKeyFormat { get; set; }
        /// <summary>
        /// 关联的客户端主机标识
        /// </summary>
        [StringType("c_host_key", "客户端主机key", 24, 150)]
        public string ForClientHostKey { get; set; } = "";
        /// <summary>
        /// 私钥
        /// </summary>
        [PropertyView(Flag = ViewFlag.Owner)]
        [TextType("priv_key", "私钥", 26, 1000)]
        [Attributes.Text("私钥")]
        public string PrivateKey { get; set; } = "";
        /// <summary>
        /// 私钥密码
        /// </summary>
        [StringType("priv_key_pwd", "私钥密码", 27, 50)]
        public string KeyPassword { get; set; } = "";
        /// <summary>
        /// 公钥
        /// </summary>
        [PropertyView(Flag = ViewFlag.Share)]
        [TextType("pub_key", "公钥", 30, 1000)]
        [Attributes.Text("公钥")]
        public string PublicKey { get; set; } = "";
        /// <summary>
        /// RSA模数位长度
        /// </summary>
        [StringType("modulus_length", "模数位长度", 34, 10)]
        [Attributes.Text("RSA模数位长度")]
        public int ModulusLength { get; set; } = 2048;
        /// <summary>
        /// 加密算法名称
        /// </summary>
        [StringType("algorithm", "加密算法", 36, 20)]
        [Attributes.Text("加密算法")]
        public string Algorithm { get; set; } = "RSA-OAEP";
        /// <summary>
        /// 哈希算法名称
        /// </summary>
        [StringType("hash_name", "哈希算法名称", 38, 20)]
        [Attributes.Text("哈希算法名称")]
        public string HashAlgorithmName { get; set; } = "SHA-256";
        /// <summary>
        /// 过期时间
        /// </summary>
        [IntegerType("expire_at", "过期时间", 40, 13)]
        [Attributes.Text("过期时间")]
        public long ExpireAt { get; set; } 

        /// <summary>
        /// 已弃置
        /// </summary>
        [IntegerType("is_abandoned", "已弃置", 42, 10)]
        [Attributes.Text("已弃置")]
        public int IsAbandoned { get; set; }
    }
} 
