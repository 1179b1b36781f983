/*
 * Maps a role to the sys_role table, which its description calls a set of permissions. Each row
 * holds a name, an enable flag, an owning organization id, a description and a sort number.
 */
using System;
using System.ComponentModel;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("系统使用者角色(即权限集合)", "sys_role")]
    internal class Role : BizObjectBase
    {
        #region EntityProperties

        [StringType("name", "名称", 20, 100)]
        [Text("名称")]
        public string Name { get; set; }

        [IntegerType("enable", "可用", 22, 10)]
        [Text("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// OrgId is a foreign key to Orgnization, matched on Id. The template string builds its
        /// display text from the referenced Name and Description.
        /// </summary>
        [ForeignerKey(typeof(Orgnization), "{{=Name}}({{=Description}})", "Id")]
        [IntegerType("org_id", "组织ID", 24, 13)]
        [Text("组织ID")]
        public long OrgId { get; set; }

        [StringType("desc", "描述", 26, 250)]
        [Text("描述")]
        public string Description { get; set; }

        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
        #endregion
    }
}
