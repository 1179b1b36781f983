namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 终端对象
    /// </summary>
    public interface ITerminal
    {
        /// <summary>
        /// 默认语言
        /// </summary>
        LangCode DefaultLang { get; }

        /// <summary>
        /// 来自Ip
        /// </summary>
        string FromIp { get; }

    }
}
