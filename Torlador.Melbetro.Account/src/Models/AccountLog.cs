using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using System.ComponentModel.DataAnnotations;

namespace Torlador.Melbetro.Account.Models {
    /// <summary>
    /// 账户日志表
    /// </summary>
    [UsingModelAop(typeof(ModelAop.AccountLogAopService))]
    [Table("账户日志表", "account_log", "id", "key", DeleteType.Physical)]
    internal class AccountLog : BizObjectBase {

        /// <summary>
        /// 账户ID
        /// </summary>
        [ForeignerKey(typeof(Account), "{{=LoginName}}", "id")]
        [IntegerType("account_id", "账户ID", 22, 10)]
        [Text("账户ID", LangCode.zh_CN)]
        public long AccountId { get; set; }

        /// <summary>
        /// 商户Key
        /// </summary>
        [StringType("merch_key", "商户Key", 21, 40)]
        [Text("商户Key", LangCode.zh_CN)]
        public string MerchKey { get; set; } = "";


        /// <summary>
        /// 用户编码
        /// </summary>
        [StringType("un_code", "用户编码", 24, 12)]
        [Text("用户编码", LangCode.zh_CN)]
        public string UnionCode { get; set; } = "";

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
        /// 登录IP
        /// </summary>
        [StringType("from_ip", "登录IP", 30, 40)]
        [Text("登录IP", LangCode.zh_CN)]
        public string FromIp { get; set; } = "";

        /// <summary>
        /// 浏览器ID
        /// </summary>
        [StringType("browser_id", "浏览器ID", 32, 128)]
        [Text("浏览器ID", LangCode.zh_CN)]
        public string BrowserId { get; set; } = "";
    }
}
