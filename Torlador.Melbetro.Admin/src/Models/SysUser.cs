/*
 * Maps a user account to the sys_user table and implements ISysUser. A user links to a staff
 * record by StaffId and to a role by RoleId, and ExPerms holds additional permissions. Profile
 * fields such as nickname, avatar, real name and mobile sit beside an account OpenId, a status
 * integer and an app id.
 */
using System;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("用户表", "sys_user")]
    internal class SysUser : BizObjectBase, ISysUser
    {
        #region EntityProperties

        [IntegerType("staff_id", "员工ID", 22, 13)]
        [Text("员工ID")]
        public long StaffId { get; set; }

        [StringType("open_id", "账户OpenId", 24, 50)]
        [Text("账户OpenId")]
        public string OpenId { get; set; }

        [StringType("nick_name", "昵称", 26, 50)]
        [Text("昵称")]
        public string NickName { get; set; }

        [StringType("avatar", "头像", 28, 256)]
        [Text("头像")]
        public string Avatar { get; set; }

        [StringType("realname", "姓名", 30, 50)]
        [Text("姓名")]
        public string RealName { get; set; }

        [StringType("mobile", "手机号", 32, 20)]
        [Text("手机号")]
        public string Mobile { get; set; }

        [IntegerType("roleid", "角色ID", 36, 13)]
        [Text("角色ID")]
        public long RoleId { get; set; }

        /// <summary>
        /// ExPerms is the only property in this class declared with TextType rather than
        /// StringType.
        /// </summary>
        [TextType("ex_perms", "附加权限", 38, 256)]
        [Text("附加权限")]
        public string ExPerms { get; set; }

        [IntegerType("status", "状态", 40, 10)]
        [Text("状态")]
        public int Status { get; set; }

        [StringType("union_app_id", "应用ID", 42, 50)]
        [Text("应用ID")]
        public string UnionAppId { get; set; }

        /// <summary>
        /// When accessed through an ISysUser reference, this returns the Key inherited from
        /// BizObjectBase.
        /// </summary>
        string ISysUser.Key => base.Key;

        #endregion
    }
}
