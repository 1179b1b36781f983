using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Logger.Core
{
    /// <summary>
    /// 日志服务返回码（插件错误码 0-999）
    /// </summary>
    enum ResultCode
    {
        /// <summary>
        /// 开始码值
        /// </summary>
        Start = 0,
        /// <summary>
        /// 删除日志|{0}的{1}日志，共删除{2}条
        /// </summary>
        [Text("删除日志|{0}的{1}日志，共删除{2}条")]
        LogDelete = 801,
        /// <summary>
        /// 日志批量保存数据库|失败:{0}
        /// </summary>
        [Text("日志批量保存数据库|失败:{0}")]
        L901 = 901,
        /// <summary>
        /// 结束码值
        /// </summary>
        End = 999
    }
}
