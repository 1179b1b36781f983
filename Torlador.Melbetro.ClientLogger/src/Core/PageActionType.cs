using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// Page日志等级
    /// </summary>
    public enum PageActionType
    {
        /// <summary>
        /// Zero means no level is selected.
        /// </summary>
        [Text("未知")]
        None = 0,

        /// <summary>
        /// Levels are single bits, so they combine as flags: Debug | Error is 1 + 8 = 9.
        /// </summary>
        [Text("调试")]
        Debug = 1,

        [Text("信息")]
        Info = 1 << 1,

        [Text("警告")]
        Warn = 1 << 2,

        [Text("错误")]
        Error = 1 << 3,

        /// <summary>
        /// A page's own action type; the intake writes no entry for it.
        /// </summary>
        [Text("自定义")]
        Custom = 1 << 4,

        /// <summary>
        /// All is 15 and must be extended when a level is added.
        /// </summary>
        [Text("全部")]
        All = Debug | Info | Warn | Error
    }
}
