/*
 * Records a client application instance of a backend SDK in the admin_sdk_app_inst table. Its
 * table description says such instances can reach only Client-level APIs. Each row points at its
 * SDKReference through SDKReferenceId and keeps the SDK name and version, an instance name, and
 * the first login time and IP.
 */
using System.Data.Common;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Table("后端SDK客户端应用实例，仅可以访问Client级别的API", "admin_sdk_app_inst")]
    internal class SDKAppInstance : BizObjectBase, ISDKAppInstance
    {
        #region EntityProperties
        /// <summary>
        /// The foreign-key display text joins the referenced SDKReference's AssemblyName and
        /// AssemblyTitle. This property has no Text label attribute.
        /// </summary>
        [ForeignerKey(typeof(SDKReference), "{{=AssemblyName}}({{=AssemblyTitle}})", "Id")]
        [IntegerType("sdk_ref_id", "客户端", 20, 13)]
        public long SDKReferenceId { get; set; }

        [StringType("sdk_name", "SDK 完整名称", 22, 100)]
        [Text("SDK 完整名称")]
        public string SDKName { get; set; }

        [StringType("sdk_version", "SDK版本", 23, 20)]
        [Text("SDK版本")]
        public string SDKVersion { get; set; }

        [StringType("ins_name", "实例名称", 24, 50)]
        [Text("实例名称")]
        public string InstanceName { get; set; }

        /// <summary>
        /// LoginTime is held as a long integer, not a DateTime.
        /// </summary>
        [IntegerType("login_time", "首次登录时间", 26, 13)]
        [Text("首次登录时间")]
        public long LoginTime { get; set; }

        [StringType("login_ip", "首次登录IP", 30, 40)]
        [Text("首次登录IP")]
        public string LoginIp { get; set; }


        #endregion
    }
}
