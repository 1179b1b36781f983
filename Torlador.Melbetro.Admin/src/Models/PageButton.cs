using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    /// <summary>
    /// 控制台应用==客户端页面按钮
    /// </summary>
    [Serializable]
    [Table("【控制台应用】客户端页面按钮", "admin_page_btn", "id", "key", DeleteType.BooleanCheck)]
    internal class PageButton : BizObjectBase
    {
        /// <summary>
        /// 页面ID
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnDetail, "default")]
        [IntegerType("page_id", "页面ID", 22, 13, 0)]
        [Text("页面ID")]
        public long PageId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [StringType("name", "名称", 24, 50)]
        [Text("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 启用
        /// </summary>
        [IntegerType("enable", "可用", 26, 10, 1)]
        [Text("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        [StringType("text", "文本", 28, 50)]
        [Text("文本")]
        public string Text { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [StringType("desc", "描述", 30, 250)]
        [Text("描述")]
        public string Description { get; set; }

        /// <summary>
        /// Handler方法名称
        /// </summary>
        [StringType("handler_name", "Handler方法名称", 32, 50)]
        [Text("Handler方法名称")]
        public string HandlerName { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
    }
}
