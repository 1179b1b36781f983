using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 主机状态
    /// </summary>
    public enum HostStatus
    {
        /// <summary>
        /// 已下线
        /// </summary>
        [Torlador.Melbetro.Attributes.Color("red")]
        [Torlador.Melbetro.Attributes.Text("已下线", LangCode.zh_CN)]
        OffLine = -1,
        /// <summary>
        /// 已注册
        /// </summary>
        [Torlador.Melbetro.Attributes.Color("blue")]
        [Torlador.Melbetro.Attributes.Text("已注册", LangCode.zh_CN)]
        Registered = 0,
        /// <summary>
        /// 已上线
        /// </summary>
        [Torlador.Melbetro.Attributes.Color("green")]
        [Torlador.Melbetro.Attributes.Text("已上线", LangCode.zh_CN)]
        OnLine = 1,
    }
}
