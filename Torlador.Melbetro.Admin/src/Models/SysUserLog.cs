/*
 * Maps one user log entry to the sys_user_log table. An entry holds the user id and name, an entry
 * type, the operation text and the client IP.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Table("用户日志", "sys_user_log")]
    internal class SysUserLog : BizObjectBase
    {
        #region EntityProperties

        /// <summary>
        /// Every property in this class takes its label from DisplayName in System.ComponentModel,
        /// and each label repeats its column name.
        /// </summary>
        [IntegerType("uid", "uid", 22, 10)]
        [DisplayName("uid")]
        public int UserId { get; set; }

        [StringType("name", "name", 26, 256)]
        [DisplayName("name")]
        public string UserName { get; set; }

        [StringType("type", "type", 28, 256)]
        [DisplayName("type")]
        public string Type { get; set; }

        /// <summary>
        /// Op is declared with TextType, while the other string properties in this class use
        /// StringType.
        /// </summary>
        [TextType("op", "op", 30, 256)]
        [DisplayName("op")]
        public string Op { get; set; }

        [StringType("ip", "ip", 34, 256)]
        [DisplayName("ip")]
        public string ClientIp { get; set; }


        #endregion
    }
}
