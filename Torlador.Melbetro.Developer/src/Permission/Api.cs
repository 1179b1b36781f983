using System;
using System.ComponentModel;
using Torlador.Melbetro.ModelProvider;

namespace Torlador.Melbetro.Permission
{
    /// <summary>
    /// Api
    /// </summary>
    [TableAttribute("API", "sys_p_api", "id")]
    [Serializable]
    public class Api : PermBase
    {
        /// <summary>
        /// 路径
        /// </summary>
        [StringTypeAttribute("path", "路径", 20, 200, "")]
        [DisplayName("路径")]
        public string Path { get; set; }

        /// <summary>
        /// 分组
        /// </summary>
        [StringTypeAttribute("group", "分组", 22, 20, "")]
        [DisplayName("分组")]
        public string Group { get; set; }

        /// <summary>
        /// 可用
        /// </summary>
        [IntegerTypeAttribute("enable", "可用", 24, 10, 1)]
        [DisplayName("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        [StringTypeAttribute("text", "文本", 26, 20, "")]
        [DisplayName("文本")]
        public string Text { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [StringTypeAttribute("desc", "描述", 28, 100, "")]
        [DisplayName("描述")]
        public string Description { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [StringTypeAttribute("version", "版本", 30, 20, "")]
        [DisplayName("版本")]
        public string Version { get; set; }

        /// <summary>
        /// 访问级别
        /// </summary>
        [StringTypeAttribute("level", "访问级别", 32, 100, "")]
        [DisplayName("访问级别")]
        public string Level { get; set; }

        /// <summary>
        /// 是否验证Session
        /// </summary>
        [StringTypeAttribute("chk_session", "是否验证Session", 34, 100, "")]
        [DisplayName("是否验证Session")]
        public bool CheckSession { get; set; }

        /// <summary>
        /// 是否启用日志
        /// </summary>
        [StringTypeAttribute("log_enable", "是否启用日志", 36, 100, "")]
        [DisplayName("是否启用日志")]
        public bool LogEnable { get; set; }

        /// <summary>
        /// 是否在线程中执行
        /// </summary>
        [StringTypeAttribute("in_thread", "在线程中执行", 38, 100, "")]
        [DisplayName("在线程中执行")]
        public bool InThread { get; set; }

        /// <summary>
        /// 是否独占
        /// </summary>
        [StringTypeAttribute("is_block", "是否独占", 40, 100, "")]
        [DisplayName("是否独占")]
        public bool IsBlock { get; set; }
    }
}
