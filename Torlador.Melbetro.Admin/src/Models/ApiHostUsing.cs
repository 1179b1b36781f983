/*
 * Declares the ORM entity for a service host a client uses, mapped to admin_using_host with id and
 * key columns and logical deletion. Unlike the controller entity, its string columns set no Width.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Admin.Core;


namespace Torlador.Melbetro.Admin.Models
{
    [System.Serializable]
    [Table("客户端使用的服务主机（仅已获得授权的接口才可以正常使用）", "admin_using_host", "id", "key", DeleteType.LogicDelete)]
    internal partial class ApiHostUsing : BizObjectBase
    {
        /// <summary>
        /// Filled from SysConfig entries whose Group equals ConfigGroupType.UnionAppId, storing
        /// their Value.
        /// </summary>
        [ForeignerValue(typeof(SysConfig), "Value", "选择页面基类", new string[] { "Text", "Code", "Value" }, "Group", "Equals", ConfigGroupType.UnionAppId)]
        [StringType("union_app_id", "客户端应用Id", Width = 50)]
        [Text("客户端应用Id", Localize = "union_app_id")]
        public string UnionAppId { get; set; }
        /// <summary>
        /// Display text, kept apart from Name; both are required.
        /// </summary>
        [StringType("text", "文本", IsNullable = false)]
        [Text("文本", Localize = "text")]
        public string Text { get; set; }
        [StringType("name", "名称", IsNullable = false)]
        [Text("名称", Localize = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Required address of the host.
        /// </summary>
        [StringType("host_address", "主机地址", IsNullable = false)]
        [Text("主机地址", Localize = "host_address")]
        public string HostAddress { get; set; }
        /// <summary>
        /// Required path that its label calls the health probe path.
        /// </summary>
        [StringType("index_path", "健康探测路径", IsNullable = false)]
        [Text("健康探测路径", Localize = "index_path")]
        public string IndexPath { get; set; }
        /// <summary>
        /// Labelled as whether requests to this host use SSL.
        /// </summary>
        [StringType("use_ssl", "使用SSL请求", IsNullable = false)]
        [Text("使用SSL请求", Localize = "use_ssl")]
        public bool UseSSL { get; set; }
    }
}
