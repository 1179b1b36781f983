/*
 * Defines a serializable record of an IP address, a black flag, an expiry and a status, mapped by
 * its Table attribute to admin_ip_list with id and key columns.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.BizModel;
using System;

namespace Torlador.Melbetro.Admin.Models
{
    [Serializable]
    [Torlador.Melbetro.ORM.ClassModel.Table("IP限制清单", "admin_ip_list", "id", "key", DeleteType.逻辑删除)]
    public class IPList : BizObjectBase
    {
        public string Ip { get; set; }
        public bool IsBlack { get; set; }
        public long ExpireAt { get; set; }
        public int Status { get; set; }
    }
}
