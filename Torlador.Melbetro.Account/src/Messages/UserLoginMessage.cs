using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Account.Messages
{

    /// <summary>
    /// Login request. Only one of UserName, PhoneNumber and Email is used for the lookup; when
    /// several are filled in, the handler lets Email win over PhoneNumber, and PhoneNumber win over
    /// UserName.
    /// </summary>
    public class UserLoginMessage : SubscribeMessage
    {
        public override bool DefaultReceipt { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; } = "";
        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email { get; set; } = "";
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber { get; set; } = "";
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; } = "";
        /// <summary>
        /// 验证码或其他验证登录串
        /// </summary>
        public string Captcha { get; set; } = "";
        /// <summary>
        /// 指定渠道
        /// </summary>
        public ChannelType ChannelType { get; set; }
        /// <summary>
        /// 登录方式
        /// </summary>
        public LoginMethod Method { get; set; }
        /// <summary>
        /// 会话类型
        /// </summary>
        public SessionType SessionType { get; set; }
        /// <summary>
        /// 浏览器标识
        /// </summary>
        public string BrowserId { get; set; } = "";
        /// <summary>
        /// The message has no text form; an empty string is returned.
        /// </summary>
        public override string GetText()
        {
            return "";
        }
    }
}
