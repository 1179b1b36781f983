using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Account.Models {
    /// <summary>
    /// 账户登录验证码
    /// </summary>
    [Table("账户登录验证码", "account_captcha", "id", "key", DeleteType.Physical)]
    [Serializable]
    internal class AccountCaptcha : BizObjectBase {
        /// <summary>
        /// 账户ID
        /// </summary>
        [ForeignerKey(typeof(Account), "{{=LoginName}}", "id")]
        [IntegerType("account_id", "账户ID", 22, 10)]
        [Text("账户ID", LangCode.zh_CN)]
        public long AccountId { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        [StringType("union_appid", "应用ID", 24, 40)]
        [Text("应用ID", LangCode.zh_CN)]
        public string UnionAppId { get; set; } = "";

        /// <summary>
        /// 用户
        /// </summary>
        [StringType("user", "用户", 25, 100)]
        [Text("用户", LangCode.zh_CN)]
        public string User { get; set; } = "";

        /// <summary>
        /// 用途
        /// </summary>
        [StringType("usage", "用途", 26, 40)]
        [Text("用途", LangCode.zh_CN)]
        public CaptchaUsageType UsageType { get; set; }

        /// <summary>
        /// 展示方式
        /// </summary>
        [StringType("s_format", "展示方式", 28, 40)]
        [Text("展示方式", LangCode.zh_CN)]
        public CaptchaShowFormat ShowFormat { get; set; }

        /// <summary>
        /// 获取方式
        /// </summary>
        [StringType("channel", "获取方式", 32, 200)]
        [Text("获取方式", LangCode.zh_CN)]
        public string Channel { get; set; } = "";

        /// <summary>
        /// 发送渠道
        /// </summary>
        [StringType("c_type", "发送渠道", 30, 40)]
        [Text("发送渠道", LangCode.zh_CN)]
        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// 来源IP
        /// </summary>
        [StringType("from_ip", "来源IP", 34, 40)]
        [Text("来源IP", LangCode.zh_CN)]
        public string FromIp { get; set; } = "";

        /// <summary>
        /// 浏览器ID
        /// </summary>
        [StringType("browser_id", "浏览器ID", 36, 128)]
        [Text("浏览器ID", LangCode.zh_CN)]
        public string BrowserId { get; set; } = "";

        /// <summary>
        /// 失效时间
        /// </summary>
        [IntegerType("expired_time", "失效时间", 42, 13)]
        [Text("失效时间", LangCode.zh_CN)]
        public long ExpiredTime { get; set; }

        /// <summary>
        /// Once Code
        /// </summary>
        [StringType("once", "Once Code", 38, 40)]
        [Text("Once Code", LangCode.zh_CN)]
        public string Once { get; set; } = "";

        /// <summary>
        /// State Code
        /// </summary>
        [StringType("state", "State Code", 40, 40)]
        [Text("State Code", LangCode.zh_CN)]
        public string State { get; set; } = "";
    }
}
