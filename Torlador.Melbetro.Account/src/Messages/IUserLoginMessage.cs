using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Account.Messages;

#region 用户登录信息

/// <summary>
/// 用户登录信息
/// </summary>
[MessageSchema("UserLoginMessage", "用户登录信息")]
public interface IUserLoginMessage : IMessage
{
    #region 属性

    /// <summary>
    /// 浏览器标识
    /// </summary>
    string BrowserId { get; set; }

    /// <summary>
    /// 图形验证码
    /// </summary>
    string Captcha { get; set; }

    /// <summary>
    /// 会话通道类型
    /// </summary>
    ChannelType ChannelType { get; set; }

    /// <summary>
    /// 电子邮箱
    /// </summary>
    string Email { get; set; }

    /// <summary>
    /// 登入方式
    /// </summary>
    LoginMethod Method { get; set; }

    /// <summary>
    /// 用户密码
    /// </summary>
    string Password { get; set; }

    /// <summary>
    /// 手机号码
    /// </summary>
    string PhoneNumber { get; set; }

    /// <summary>
    /// 会话方式
    /// </summary>
    SessionType SessionType { get; set; }

    /// <summary>
    /// 用户名称或用户ID
    /// </summary>
    string UserName { get; set; }

    #endregion
}

#endregion
