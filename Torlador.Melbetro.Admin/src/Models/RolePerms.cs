/*
 * Maps one permission entry of a role to the sys_role_perms table. It pairs RoleId with PermId,
 * records the entry's PermType, and adds an enable flag and a sort number.
 */
using System;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("角色权限清单", "sys_role_perms")]
    internal class RolePerms : BizObjectBase
    {
        #region EntityProperties

        [IntegerType("role_id", "角色ID", 20, 13)]
        [Text("角色ID")]
        public long RoleId { get; set; }

        [IntegerType("perm_id", "权限ID", 22, 13)]
        [Text("权限ID")]
        public long PermId { get; set; }

        /// <summary>
        /// PermType is an enum property declared with StringType. It is therefore described to the
        /// ORM as a string column of up to 100 characters rather than an integer one.
        /// </summary>
        [StringType("perm_type", "权限类型", 24, 100)]
        [Text("权限类型")]
        public PermType PermType { get; set; }

        [IntegerType("enable", "可用", 26, 10, 1)]
        [Text("可用")]
        public bool Enable { get; set; }

        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }
        #endregion
    }
}
