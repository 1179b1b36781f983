using System;
using System.ComponentModel;
using Torlador.Melbetro.ModelProvider;
namespace Torlador.Melbetro.Permission
{
    /// <summary>
    /// RolePermList
    /// </summary>
    [TableAttribute("权限清单", "sys_p_role_perm", "id")]
    [Serializable]
    public class RolePermList : PermBase
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        [StringTypeAttribute("role_id", "角色ID", 20, 100, "")]
        [DisplayName("角色ID")]
        public string RoleKey { get; set; }

        /// <summary>
        /// 权限ID
        /// </summary>
        [StringTypeAttribute("perm_id", "权限ID", 22, 100, "")]
        [DisplayName("权限ID")]
        public string PermKey { get; set; }
        /// <summary>
        /// 权限类型
        /// </summary>
        [StringTypeAttribute("perm_type", "权限类型", 24, 100, "")]
        [DisplayName("权限类型")]
        public PermType PermType { get; set; }

        /// <summary>
        /// 可用
        /// </summary>
        [IntegerTypeAttribute("enable", "可用", 26, 10, 1)]
        [DisplayName("可用")]
        public bool Enable { get; set; }
    }
}
