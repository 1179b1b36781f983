using System.Data.Common;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.BizModel;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 会话数据对象
    /// </summary>
    public interface ISessionData
    {
        /// <summary>
        /// 会话编号。用户登录之后的唯一编号
        /// </summary>
        long Id { get; }

        /// <summary>
        /// 用户名
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// 会话键值。用户登录之后的唯一键值
        /// </summary>
        string Key { get; }
    }
}
