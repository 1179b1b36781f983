/*
 * Maps an employee of an organization to the sys_staff table. A row holds the organization id,
 * real name, gender, mobile number and a status integer.
 */
using System;
using System.ComponentModel;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("组织内员工", "sys_staff")]
    internal class Staff : BizObjectBase
    {
        #region EntityProperties

        [IntegerType("org_id", "组织ID", 22, 13)]
        [Text("组织ID")]
        public long OrgnizationId { get; set; }

        [StringType("realname", "姓名", 24, 50)]
        [Text("姓名")]
        public string RealName { get; set; }

        /// <summary>
        /// Gender is a GenderType enum declared as an integer column. It takes its label from
        /// DisplayName in System.ComponentModel instead of Text.
        /// </summary>
        [IntegerType("gender", "性别", 26, 10)]
        [DisplayName("性别")]
        public GenderType Gender { get; set; }

        [StringType("mobile", "手机号", 32, 20)]
        [Text("手机号")]
        public string Mobile { get; set; }

        [IntegerType("status", "状态", 40, 10)]
        [Text("状态")]
        public int Status { get; set; }

        #endregion
    }
}
