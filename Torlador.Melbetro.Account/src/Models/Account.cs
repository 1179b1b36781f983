using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Account.Models {
    /// <summary>
    /// 统一账户
    /// </summary>
    [UsingModelAop(typeof(ModelAop.AccountAopService))]
    [Table("统一账户", "account", "id", "key", DeleteType.Physical)]
    [Serializable]
    internal class Account : BizObjectBase, IAccount {
        /// <summary>
        /// 商户Key
        /// </summary>
        [StringType("merch_key", "商户Key", 21, 40)]
        [Text("商户Key", LangCode.zh_CN)]
        public string MerchKey { get; set; } = "";

        /// <summary>
        /// 登录名
        /// </summary>
        [StringType("login_name", "登录名", 23, 100)]
        [Text("登录名", LangCode.zh_CN)]
        public string LoginName { get; set; } = "";

        /// <summary>
        /// 用户编码(插入时由AOP生成)
        /// </summary>
        [StringType("un_code", "用户编码", 24, 12)]
        [Text("用户编码", LangCode.zh_CN)]
        public string UnionCode { get; set; } = "";

        /// <summary>
        /// 密码(散列值)
        /// </summary>
        [PropertyView(ViewFlag.HiddenOnList, "default")]
        [StringType("pwd", "密码", 25, 128)]
        public string Password { get; set; } = "";

        /// <summary>
        /// 密码盐
        /// </summary>
        [PropertyView(ViewFlag.HiddenOnList, "default")]
        [StringType("salt", "密码盐", 26, 40)]
        public string Salt { get; set; } = "";

        /// <summary>
        /// 手机号
        /// </summary>
        [StringType("telephone", "手机号", 27, 20)]
        [Text("手机号", LangCode.zh_CN)]
        public string PhoneNumber { get; set; } = "";

        /// <summary>
        /// 邮箱
        /// </summary>
        [StringType("email", "邮箱", 28, 200)]
        [Text("邮箱", LangCode.zh_CN)]
        public string Email { get; set; } = "";

        /// <summary>
        /// 微信UnionId
        /// </summary>
        [StringType("wx_union_id", "微信UnionId", 29, 64)]
        [Text("微信UnionId", LangCode.zh_CN)]
        public string WxUnionId { get; set; } = "";

        /// <summary>
        /// 微信OpenId
        /// </summary>
        [StringType("wx_open_id", "微信OpenId", 30, 64)]
        [Text("微信OpenId", LangCode.zh_CN)]
        public string WxOpenId { get; set; } = "";

        /// <summary>
        /// 状态(小于0时访问受限)
        /// </summary>
        [IntegerType("status", "状态", 31, 10)]
        [Text("状态", LangCode.zh_CN)]
        public int Status { get; set; }

        /// <summary>
        /// 注册渠道
        /// </summary>
        [StringType("channel", "注册渠道", 32, 40)]
        [Text("注册渠道", LangCode.zh_CN)]
        public ChannelType Channel { get; set; }

        /// <summary>
        /// 首次登录应用
        /// </summary>
        [StringType("first_union_appid", "首次登录应用", 33, 40)]
        public string FirstUnionAppId { get; set; } = "";

        /// <summary>
        /// 首次登录IP
        /// </summary>
        [StringType("first_ip", "首次登录IP", 34, 40)]
        public string FirstIp { get; set; } = "";

        /// <summary>
        /// 首次登录时间
        /// </summary>
        [IntegerType("first_time", "首次登录时间", 35, 13)]
        public long FirstTime { get; set; }

        /// <summary>
        /// 最后登录应用
        /// </summary>
        [StringType("last_union_appid", "最后登录应用", 36, 40)]
        public string LastUnionAppId { get; set; } = "";

        /// <summary>
        /// 最后登录IP
        /// </summary>
        [StringType("last_ip", "最后登录IP", 37, 40)]
        public string LastIp { get; set; } = "";

        /// <summary>
        /// 最后登录时间
        /// </summary>
        [IntegerType("last_time", "最后登录时间", 38, 13)]
        public long LastTime { get; set; }
    }
}
