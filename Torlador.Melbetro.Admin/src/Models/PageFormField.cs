using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    /// <summary>
    /// 控制台应用==页面Form配置项
    /// </summary>
    [Serializable]
    [Table("【控制台应用】表单页面Form配置", "admin_page_field", "id", "key", DeleteType.BooleanCheck)]
    internal class PageFormField : BizObjectBase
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
        [StringType("name", "名称", 26, 50)]
        [Text("名称")]
        public string Name { get; set; }

        /// <summary>
        /// DataIndex
        /// </summary>
        [StringType("data_index", "DataIndex", 28, 50)]
        [Text("DataIndex")]
        public string DataIndex { get; set; }

        /// <summary>
        /// Xtype
        /// </summary>
        [StringType("xtype", "Xtype", 30, 50)]
        [Text("Xtype")]
        public string Xtype { get; set; }

        /// <summary>
        /// 必填
        /// </summary>
        [IntegerType("require", "必填", 32, 10)]
        [Text("必填")]
        public bool Require { get; set; }

        /// <summary>
        /// 最大长度
        /// </summary>
        [IntegerType("length", "最大长度", 42, 10, 0)]
        [Text("最大长度")]
        public int Length { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [StringType("width", "宽度", 44, 50)]
        [Text("宽度")]
        public string Width { get; set; }

        /// <summary>
        /// 标签宽度
        /// </summary>
        [StringType("lbl_width", "标签宽度", 46, 50)]
        [Text("标签宽度")]
        public string LabelWidth { get; set; }

        /// <summary>
        /// 标签文字
        /// </summary>
        [StringType("label_content", "标签文字", 46, 50)]
        [Text("标签文字")]
        public string LabelContent { get; set; }

        /// <summary>
        /// 其他配置
        /// </summary>
        [StringType("config", "其他配置", 48, 250)]
        [Text("其他配置")]
        public string Config { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerType("sort_index", "排序号", 50, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
    }
}
