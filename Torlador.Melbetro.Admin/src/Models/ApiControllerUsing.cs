/*
 * Declares the ORM entity for a client-used service controller; the Table attribute binds it to
 * admin_using_ctlr with id and key columns and logical deletion, and each property's attributes
 * give its column name, type, width and localized label.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Admin.Core;


namespace Torlador.Melbetro.Admin.Models
{
    [System.Serializable]
    [Table("客户端使用的服务控制类（仅已获得授权的接口才可以正常使用）", "admin_using_ctlr", "id", "key", DeleteType.LogicDelete)]
    internal partial class ApiControllerUsing : BizObjectBase
    {
        /// <summary>
        /// The value is chosen from SysConfig entries whose Group equals
        /// ConfigGroupType.UnionAppId; the stored field is Value, and Text, Code and Value are
        /// listed.
        /// </summary>
        [ForeignerValue(typeof(SysConfig), "Value", "选择页面基类", new string[] { "Text", "Code", "Value" }, "Group", "Equals", ConfigGroupType.UnionAppId)]
        [StringType("union_app_id", "客户端应用Id", Width = 50)]
        [Text("客户端应用Id", Localize = "union_app_id")]
        public string UnionAppId { get; set; }
        /// <summary>
        /// Stored in an integer column of width 13.
        /// </summary>
        [IntegerType("host_id", "主机ID", Width = 13)]
        [Text("主机ID", Localize = "host_id")]
        public long HostId { get; set; }
        /// <summary>
        /// Required; at most 20 characters.
        /// </summary>
        [StringType("name", "名称", Width = 20, IsNullable = false)]
        [Text("名称", Localize = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Required; at most 50 characters.
        /// </summary>
        [StringType("path", "路径", Width = 50, IsNullable = false)]
        [Text("路径", Localize = "path")]
        public string Path { get; set; }
        [StringType("desc_api", "API发现服务接口", Width = 50)]
        [Text("API发现服务接口", Localize = "desc_api")]
        public string DescriptionApi { get; set; }
    }
}
