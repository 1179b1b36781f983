using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Account.Messages;

#region 用户登录结果消息

/// <summary>
/// 用户登录结果消息
/// </summary>
[MessageSchema("UserLoginResultMessage", "用户登录结果消息")]
internal interface IUserLoginResultMessage : IMessage
{
    #region 属性

    /// <summary>
    /// 用户头像链接地址
    /// </summary>
    string AvatarUrl { get; set; }

    /// <summary>
    /// 附带消息
    /// </summary>
    string Message { get; set; }

    /// <summary>
    /// 用户会话Token
    /// </summary>
    string SessionToken { get; set; }

    /// <summary>
    /// 登录成功状态
    /// </summary>
    bool Success { get; set; }

    /// <summary>
    /// 用户编码
    /// </summary>
    string UserCode { get; set; }

    /// <summary>
    /// 用户名称
    /// </summary>
    string UserName { get; set; }

    #endregion
}

#endregion
