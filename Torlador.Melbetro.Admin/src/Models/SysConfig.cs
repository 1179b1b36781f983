/*
 * Maps one system configuration entry to the sys_config table as a text, a code, a value, a group
 * and a sort number.
 */
using System;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("系统配置项", "sys_config")]
    internal class SysConfig : BizObjectBase
    {
        #region EntityProperties

        [StringType("text", "文字", 22, 100)]
        [Text("文字")]
        public string Text { get; set; }

        [StringType("code", "编码", 24, 100)]
        [Text("编码")]
        public string Code { get; set; }

        [StringType("value", "值", 26, 100)]
        [Text("值")]
        public string Value { get; set; }

        /// <summary>
        /// Group is a ConfigGroupType enum declared with StringType, so its column is described as
        /// a string of up to 100 characters.
        /// </summary>
        [StringType("group", "分组", 28, 100)]
        [Text("分组")]
        public ConfigGroupType Group { get; set; }

        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
        #endregion
    }
}
