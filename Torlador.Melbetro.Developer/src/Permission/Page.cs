using System;
using System.ComponentModel;
using Torlador.Melbetro.ModelProvider;
namespace Torlador.Melbetro.Permission
{
    /// <summary>
    /// Page
    /// </summary>
    [TableAttribute("系统UI页面", "sys_p_page", "id")]
    [Serializable]
    public class Page : PermBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringTypeAttribute("name", "名称", 20, 50, "")]
        [DisplayName("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 页面类型
        /// </summary>
        [StringTypeAttribute("view_type", "页面类型", 20, 150, "")]
        [DisplayName("页面类型")]
        public string ViewType { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        [StringTypeAttribute("path", "路径", 22, 50, "")]
        [DisplayName("路径")]
        public string Path { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [StringTypeAttribute("icon", "图标", 24, 50, "")]
        [DisplayName("图标")]
        public string Icon { get; set; }

        /// <summary>
        /// 可用
        /// </summary>
        [IntegerTypeAttribute("enable", "可用", 25, 10, 1)]
        [DisplayName("可用")]
        public bool Enable { get; set; }
        /// <summary>
        /// 分组
        /// </summary>
        [StringTypeAttribute("group", "分组", 26, 50, "")]
        [DisplayName("分组")]
        public string Group { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        [StringTypeAttribute("text", "文本", 28, 50, "")]
        [DisplayName("文本")]
        public string Text { get; set; }

        /// <summary>
        /// 菜单文本宽度
        /// </summary>
        [IntegerTypeAttribute("width", "菜单文本宽度", 32, 10, 100)]
        [DisplayName("菜单文本宽度")]
        public int Width { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        [StringTypeAttribute("model_type", "类型名称", 34, 50, "")]
        [DisplayName("类型名称")]
        public string ModelType { get; set; }

        /// <summary>
        /// API服务名
        /// </summary>
        [StringTypeAttribute("service_name", "API服务名", 36, 50, "")]
        [DisplayName("API服务名")]
        public string ServiceName { get; set; }

        /// <summary>
        /// 筛选条件
        /// </summary>
        [StringTypeAttribute("where_condition", "筛选条件", 38, 50, "")]
        [DisplayName("筛选条件")]
        public string WhereCondition { get; set; }

        /// <summary>
        /// 排序条件
        /// </summary>
        [StringTypeAttribute("sort_condition", "排序条件", 40, 50, "")]
        [DisplayName("排序条件")]
        public string SortCondition { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [StringTypeAttribute("desc", "描述", 42, 50, "")]
        [DisplayName("描述")]
        public string Description { get; set; }

        /// <summary>
        /// 排序编码
        /// </summary>
        [StringTypeAttribute("sort_code", "排序编码", 46, 50, "")]
        [DisplayName("排序编码")]
        public string SortCode { get; set; }
    }
}
