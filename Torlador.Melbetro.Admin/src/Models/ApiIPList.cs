/*
 * Declares the ORM entity for the IP access restriction list, mapped to admin_ip_list with id and
 * key columns and logical deletion.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Admin.Core;


namespace Torlador.Melbetro.Admin.Models
{
    [System.Serializable]
    [Table("接口访问IP限制清单", "admin_ip_list", "id", "key", DeleteType.LogicDelete)]
    internal partial class ApiIPList : BizObjectBase
    {
        /// <summary>
        /// The IP address that the rule applies to.
        /// </summary>
        [StringType("ip_address", "IP地址")]
        [Text("IP地址", Localize = "ip_address")]
        public string Ip { get; set; }
        /// <summary>
        /// Its label marks it as the blacklist flag for the address.
        /// </summary>
        [IntegerType("is_b", "主机是黑名单ID", Width = 13)]
        [Text("是黑名单", Localize = "is_b")]
        public bool IsBlack { get; set; }
        /// <summary>
        /// Integer column of width 13 that holds the rule's expiry time.
        /// </summary>
        [IntegerType("ex_at", "该策略过期时间", Width = 13)]
        [Text("该策略过期时间", Localize = "ex_at")]
        public long ExpireAt { get; set; }
        /// <summary>
        /// Integer status column.
        /// </summary>
        [IntegerType("status", "状态", Width = 13)]
        [Text("状态", Localize = "status")]
        public int Status { get; set; }
    }
}
