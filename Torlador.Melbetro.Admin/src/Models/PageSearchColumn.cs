/*
 * Describes one search field of a list page as a row of the admin_page_search_column table. It is
 * built like the grid column model: a BizObjectBase subclass whose properties each map to a named
 * column through their type attributes. PageId ties a field to its page, and SortIndex holds its
 * sort number.
 */
using System;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("【控制台应用】列表页查询字段", "admin_page_search_column")]
    internal class PageSearchColumn : BizObjectBase
    {
        #region EntityProperties

        [PropertyView(ViewFlag.CanWrite | ViewFlag.HiddenOnList, "default")]
        [IntegerType("page_id", "页面ID", 22, 13)]
        [Text("页面ID")]
        public long PageId { get; set; }

        /// <summary>
        /// Unlike the other properties, the Text label here is the column name itself and not the
        /// label passed to StringType.
        /// </summary>
        [StringType("name", "名 称", 24, 50)]
        [Text("name")]
        public string Name { get; set; }

        [StringType("width", "宽度", 26, 10)]
        [Text("宽度")]
        public string Width { get; set; }

        /// <summary>
        /// DataIndexList maps to the data_index column, which allows 250 characters here. Because
        /// the property name differs from the column name, the attribute decides the mapping.
        /// </summary>
        [StringType("data_index", "DataIndex", 28, 250)]
        [Text("DataIndex")]
        public string DataIndexList { get; set; }

        [StringType("xtype", "Xtype", 30, 50)]
        [Text("Xtype")]
        public string Xtype { get; set; }

        [StringType("lbl_width", "标签宽度", 32, 50)]
        [Text("标签宽度")]
        public string LabelWidth { get; set; }

        [StringType("label_content", "标签文字", 34, 50)]
        [Text("标签文字")]
        public string LabelContent { get; set; }

        [StringType("config", "其他配置", 40, 250)]
        [Text("其他配置")]
        public string Config { get; set; }

        [IntegerType("sort_index", "排序号", 42, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
        #endregion
    }
}
