using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Account.Models {
    /// <summary>
    /// 用户密钥管理模型
    /// </summary>
    [CURD(ModelCURDFlag.None)]
    [Table("用户密码,手机号,邮箱等敏感信息加密/解密密钥", "account_encrypt", "id", "key", DeleteType.Physical)]
    [Serializable]
    internal class AccountEncrypt : BizObjectBase {
        /// <summary>
        /// 账户ID
        /// </summary>
        [IntegerType("account_id", "加密文件配置id", 22, 13)]
        [Text("加密文件配置id", LangCode.zh_CN)]
        public long AccountId { get; set; }

        /// <summary>
        /// 说明,用途备注
        /// </summary>
        [StringType("note_memo", "用途标识", 24, 50)]
        [Text("用途标识", LangCode.zh_CN)]
        public string NoteMemo { get; set; } = "";

        /// <summary>
        /// 私钥
        /// </summary>
        [PropertyView(ViewFlag.HiddenOnList, "default")]
        [TextType("priv_key", "私钥", 26, 1000)]
        [Text("私钥", LangCode.zh_CN)]
        public string PrivateKey { get; set; } = "";

        /// <summary>
        /// 私钥格式
        /// </summary>
        [StringType("priv_key_f", "私钥格式", 30, 20)]
        public PrivateKeyFormat PrivateKeyFormat { get; set; }

        /// <summary>
        /// 私钥文件密码
        /// </summary>
        [PropertyView(ViewFlag.HiddenOnList, "default")]
        [StringType("priv_key_pwd", "私钥密码", 28, 50)]
        public string KeyPassword { get; set; } = "";

        /// <summary>
        /// 公钥
        /// </summary>
        [PropertyView(ViewFlag.None, "default")]
        [TextType("pub_key", "公钥", 32, 1000)]
        [Text("公钥", LangCode.zh_CN)]
        public string PublicKey { get; set; } = "";

        /// <summary>
        /// 公钥格式
        /// </summary>
        [StringType("pub_key_f", "公钥格式", 34, 20)]
        public PublicKeyFormat PublicKeyFormat { get; set; }

        /// <summary>
        /// 密钥
        /// </summary>
        [TextType("secret", "密钥", 36, 100)]
        [Text("密钥", LangCode.zh_CN)]
        public string HmacSHA256Key { get; set; } = "";

        /// <summary>
        /// AES密钥
        /// </summary>
        [StringType("aes_key", "公钥格式", 38, 32)]
        public string AESKey { get; set; } = "";

        /// <summary>
        /// 过期时间
        /// </summary>
        [IntegerType("expire_at", "过期时间", 40, 13)]
        [Text("过期时间", LangCode.zh_CN)]
        public long ExpireAt { get; set; }

        /// <summary>
        /// 指示密钥对状态，0常规，1失效
        /// </summary>
        [IntegerType("is_abandoned", "已弃置", 42, 10)]
        [Text("已弃置", LangCode.zh_CN)]
        public int IsAbandoned { get; set; }
    }
}
