/*
 * Describes one column of a list page's grid as a row of the admin_page_column table, using the
 * Table attribute on a BizObjectBase subclass. Each property carries a column-type attribute that
 * names its database column, so the property name need not match the column name. Each property
 * also carries a Text label. A row is tied to its page through PageId and holds a SortIndex value
 * beside the display, format and config settings.
 */
using System;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("【控制台应用】列表页表格配置", "admin_page_column")]
    internal class PageGridColumn : BizObjectBase
    {
        #region EntityProperties

        /// <summary>
        /// PageId is marked writable but hidden on lists for the "default" view by the combined
        /// PropertyView flags. No other property in this class carries a PropertyView attribute.
        /// </summary>
        [PropertyView(ViewFlag.CanWrite | ViewFlag.HiddenOnList, "default")]
        [IntegerType("page_id", "页面ID", 22, 13)]
        [Text("页面ID")]
        public long PageId { get; set; }

        [StringType("text", "列标题", 24, 50)]
        [Text("列标题")]
        public string Text { get; set; }

        [StringType("name", "名称", 26, 50)]
        [Text("名称")]
        public string Name { get; set; }

        [StringType("data_index", "DataIndex", 28, 50)]
        [Text("DataIndex")]
        public string DataIndex { get; set; }

        [StringType("xtype", "Xtype", 30, 50)]
        [Text("Xtype")]
        public string Xtype { get; set; }

        /// <summary>
        /// Sortable, Nobr, Visible and IsFixed are bool properties declared with IntegerType, so
        /// each is described to the ORM as an integer column.
        /// </summary>
        [IntegerType("sortable", "可排序", 32, 10)]
        [Text("可排序")]
        public bool Sortable { get; set; }

        /// <summary>
        /// Nobr and Visible start as true on a new instance through their initializers, while
        /// Sortable and IsFixed start false by default.
        /// </summary>
        [IntegerType("nobr", "禁止换行", 34, 10)]
        [Text("禁止换行")]
        public bool Nobr { get; set; } = true;

        [IntegerType("visible", "显示该列", 35, 10)]
        [Text("显示该列")]
        public bool Visible { get; set; } = true;

        [StringType("width", "列宽度", 36, 50)]
        [Text("列宽度")]
        public string Width { get; set; }

        [IntegerType("is_fixed", "固定宽度", 38, 10)]
        [Text("固定宽度")]
        public bool IsFixed { get; set; }

        [StringType("format_str", "模版字符串", 40, 250)]
        [Text("模版字符串")]
        public string FormatString { get; set; }

        [StringType("format", "格式化方法", 42, 250)]
        [Text("格式化方法")]
        public string Format { get; set; }

        [StringType("config", "其他配置", 44, 250)]
        [Text("其他配置")]
        public string Config { get; set; }

        [IntegerType("sort_index", "排序号", 46, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
        #endregion
    }
}
