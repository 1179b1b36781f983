/*
 * Carries the outcome of a login back to the sender: success flag, message text, session token,
 * login name, union code and avatar URL.
 */
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Account.Messages
{
    class UserLoginResultMessage : BaseMessage
    {
        public override bool DefaultReceipt { get; set; }
        /// <summary>
        /// 操作成功
        /// </summary>
        public bool Success { get; set; } = true;
        /// <summary>
        /// 消息文本
        /// </summary>
        public string Message { get; set; } = "";
        /// <summary>
        /// 会话标识
        /// </summary>
        public string SessionToken { get; set; } = "";

        /// <summary>
        /// 登录名
        /// </summary>
        public string UserName { get; set; } = "";
        /// <summary>
        /// 登录人统一代码
        /// </summary>
        public string UserCode { get; set; } = "";


        /// <summary>
        /// 头像URL
        /// </summary>
        public string AvatarUrl { get; set; } = "";

        /// <summary>
        /// With no arguments the result reads as a success with an empty message; the login handler
        /// sets the name, code and token afterwards through an initializer.
        /// </summary>
        public UserLoginResultMessage(bool success = true, string msg = "")
        {
            this.Success = success;
            this.Message = msg;
        }
        public override string GetText()
        {
            return "";
        }
    }
}
