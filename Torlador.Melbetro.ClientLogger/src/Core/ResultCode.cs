using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// 日志枚举
    /// </summary>
    enum ResultCode
    {
        /// <summary>
        /// 开始码值
        /// </summary>
        Start = 0,
        /// <summary>
        /// 配置错误|类型【{0}】不存在。
        /// </summary>
        [Text("配置错误|类型【{0}】不存在。")]
        L102 = 102,
        /// <summary>
        /// UI日志保存发生异常，请查看日志。|{0}
        /// </summary>
        [Text("UI日志保存发生异常，请查看日志。|{0}")]
        L208 = 208,
        /// <summary>
        /// UI日志枚举类型转化失败|值类型：{0}，原始值：{1}。
        /// URL：{2}
        /// </summary>
        [Text("UI日志枚举类型转化失败|值类型：{0}，原始值：{1}。\r\nURL：{2}")]
        L501 = 501,

        /// <summary>
        /// 服务调用失败|服务（{0}）不存在，请先注入服务再使用。
        /// </summary>
        [Text("服务调用失败|服务（{0}）不存在，请先注入服务再使用。")]
        L601 = 601,

        /// <summary>
        /// 获取日志数据失败|服务（{0}）不存在，请先注入服务再使用。
        /// </summary>
        [Text("获取日志数据失败|服务（{0}）不存在，请先注入服务再使用。")]
        L602 = 602,

        /// <summary>
        /// 日志批量保存数据库|失败:{0}
        /// </summary>
        [Text("日志批量保存数据库|失败:{0}")]
        L901 = 901,

        /// <summary>
        /// 日志保存数据库|失败:{0}
        /// </summary>
        [Text("日志保存数据库|失败:{0}")]
        L902 = 902,

        /// <summary>
        /// 结束码值
        /// </summary>
        End = 999
    }
}
