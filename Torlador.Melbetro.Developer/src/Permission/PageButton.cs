using System;
using System.ComponentModel;
using Torlador.Melbetro.ModelProvider;
namespace Torlador.Melbetro.Permission
{
    /// <summary>
    ///PageButton
    /// </summary>
    [TableAttribute("页面按钮", "sys_p_page_btn", "id")]
    [Serializable]
    public class PageButton : PermBase
    {
        /// <summary>
        /// 页面ID
        /// </summary>
        [StringTypeAttribute("page_id", "页面ID", 22, 50, "")]
        [DisplayName("页面ID")]
        public string PageKey { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [StringTypeAttribute("name", "名称", 24, 50, "")]
        [DisplayName("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 可用
        /// </summary>
        [IntegerTypeAttribute("enable", "可用", 26, 10, 1)]
        [DisplayName("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        [StringTypeAttribute("text", "文本", 28, 50, "")]
        [DisplayName("文本")]
        public string Text { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [StringTypeAttribute("desc", "描述", 30, 50, "")]
        [DisplayName("描述")]
        public string Description { get; set; }
    }
}
