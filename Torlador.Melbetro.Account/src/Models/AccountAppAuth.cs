using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Account.Models {
    /// <summary>
    /// 账户授权访问应用
    /// </summary>
    [Table("账户授权访问应用", "account_app_auth", "id", "key", DeleteType.Physical)]
    [Serializable]
    internal class AccountAppAuth : BizObjectBase, IAccountAppAuth {
        /// <summary>
        /// 账户ID
        /// </summary>
        [ForeignerKey(typeof(Account), "{{=LoginName}}", "id")]
        [IntegerType("account_id", "账户ID", 21, 13)]
        [Text("账户ID", LangCode.zh_CN)]
        public long AccountId { get; set; }

        /// <summary>
        /// 商户Key
        /// </summary>
        [StringType("merch_key", "商户Key", 22, 40)]
        [Text("商户Key", LangCode.zh_CN)]
        public string MerchKey { get; set; } = "";

        /// <summary>
        /// 账户在应用中的标识
        /// </summary>
        [StringType("open_id", "OpenId", 24, 40)]
        [Text("OpenId", LangCode.zh_CN)]
        public string OpenId { get; set; } = "";

        /// <summary>
        /// 应用ID
        /// </summary>
        [StringType("union_appid", "应用ID", 26, 40)]
        [Text("应用ID", LangCode.zh_CN)]
        public string UnionAppId { get; set; } = "";

        /// <summary>
        /// 应用名称
        /// </summary>
        [StringType("union_app_name", "应用名称", 28, 40)]
        [Text("应用名称", LangCode.zh_CN)]
        public string UnionAppName { get; set; } = "";

        /// <summary>
        /// 最后登录IP
        /// </summary>
        [StringType("last_ip", "最后登录IP", 30, 40)]
        public string LastIp { get; set; } = "";

        /// <summary>
        /// 最后登录时间
        /// </summary>
        [IntegerType("last_time", "最后登录时间", 32, 13)]
        public long LastTime { get; set; }

        /// <summary>
        /// 商户(返回给应用的授权信息中的名称)
        /// </summary>
        public string MerchId => MerchKey;
    }
}
