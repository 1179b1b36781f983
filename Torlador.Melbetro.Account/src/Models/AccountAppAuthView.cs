/*
 * Extends the account-app authorization record with the account's login name, telephone, email and
 * WeChat identifiers, each declared by a ViewField attribute on the v_account_app_auth join view
 * that names account_id and an equality operator.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Account.Models {
    /// <summary>
    /// 账户授权访问应用视图
    /// </summary>
    [JoinView("账户授权访问应用", "v_account_app_auth", "id", "key", "", "")]
    internal class AccountAppAuthView : AccountAppAuth {

        /// <summary>
        /// Defaults to an empty string, so a newly constructed view object never holds null here;
        /// the other added fields start the same way.
        /// </summary>
        [ViewField("login_name", "登录名", 23, "login_name", "account_id", OperatorType.Equal)]
        [Text("登录名", LangCode.zh_CN)]
        public string LoginName { get; set; } = "";

        [ViewField("telephone", "手机号", 27, "telephone", "account_id", OperatorType.Equal)]
        public string Telephone { get; set; } = "";

        [ViewField("email", "邮箱", 26, "email", "account_id", OperatorType.Equal)]
        [Text("邮箱", LangCode.zh_CN)]
        public string Email { get; set; } = "";

        /// <summary>
        /// This field and WxOpenId pass their PascalCase property name as the fourth ViewField
        /// argument, where the fields above pass their snake_case column name.
        /// </summary>
        [ViewField("wx_union_id", "用户UnionId", 28, "WxUnionId", "account_id", OperatorType.Equal)]
        [Text("用户UnionId", LangCode.zh_CN)]
        public string WxUnionId { get; set; } = "";


        [ViewField("wx_open_id", "用户UnionId", 30, "WxOpenId", "account_id", OperatorType.Equal)]
        [Text("用户OpenId", LangCode.zh_CN)]
        public string WxOpenId { get; set; } = "";
    }

}
