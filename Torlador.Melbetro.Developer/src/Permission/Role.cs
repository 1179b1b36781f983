using System;
using System.ComponentModel;
using Torlador.Melbetro.ModelProvider;
namespace Torlador.Melbetro.Permission
{
    /// <summary>
    /// Role
    /// </summary>
    [TableAttribute("角色", "sys_p_role", "id")]
    [Serializable]
    public class Role : PermBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringTypeAttribute("name", "名称", 20, 100, "")]
        [DisplayName("名称")]
        public string Name { get; set; }
        /// <summary>
        /// 可用
        /// </summary>
        [IntegerTypeAttribute("enable", "可用", 22, 10, 1)]
        [DisplayName("可用")]
        public bool Enable { get; set; }
        /// <summary>
        /// 组织ID
        /// </summary>
        [StringTypeAttribute("org_id", "组织ID", 24, 100, "")]
        [DisplayName("组织ID")]
        public string OrgId { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [StringTypeAttribute("desc", "描述", 26, 100, "")]
        [DisplayName("描述")]
        public string Description { get; set; }
    }
}
