using System.ComponentModel;
using System.Web.UI;

namespace Torlador.Melbetro.Developer.Core
{
    internal enum ResultCode
    {
        /// <summary>
        /// Start and End mark the bounds 0 and 999, the same values the plugin config sets as its
        /// error code range.
        /// </summary>
        Start = 0,
        End = 999,

        /// <summary>
        /// Description texts are format strings; the numbered placeholders ({0}, {1}, {2}) are
        /// filled in the order listed in each summary.
        /// </summary>
        [Description("配置错误\r\n类型【{0}】不存在。\r\n")]
        W1002 = 1002,

        /// <summary>
        /// {0}对象类型
        /// {1}错误信息
        /// </summary>
        [Description("获取对象发生异常\r\n对象类型({0})\r\n错误信息：{1}")]
        W2006 = 2006,
        /// <summary>
        /// {0}对象类型
        /// {1}错误信息
        /// </summary>
        [Description("获取类型发生异常\r\n类型({0})\r\n错误信息：{1}")]
        W2007 = 2007,
        /// <summary>
        /// {0}错误信息
        /// </summary>
        [Description("UI日志保存发生异常，请查看日志。\r\n{0}")]
        W2008 = 2008,

        /// <summary>
        /// {0}错误类型
        /// {1}原始值
        /// {2}URL地址
        /// </summary>
        [Description("UI日志枚举类型转化失败（值类型：{0}），原始值：{1}。\r\nURL：{2}")]
        W5001 = 5001,


        /// <summary>
        /// {0}错误信息
        /// </summary>
        [Description("服务调用失败\r\n服务（{0}）不存在，请先注入服务再使用。\r\n")]
        W6001 = 6001,

        /// <summary>
        /// {0}错误信息
        /// </summary>
        [Description("测试时发生异常。\r\n{0}")]
        W9101 = 9101,
    }
}
