/*
 * Describes an external SDK that the system references, stored in admin_sdk_refer. A row holds the
 * assembly name, version, title and product name, the SDK client type name, and client
 * credentials. It also holds a login address, extranet and intranet endpoints, a lock flag and a
 * sort number. The class implements ISDKReference and exposes the inherited Key through that
 * interface.
 */
using System;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    [Table("系统引用的其他SDK", "admin_sdk_refer")]
    internal class SDKReference : BizObjectBase, ISDKReference
    {
        #region EntityProperties

        /// <summary>
        /// AssemblyName, AssemblyTitle, ProductName and SDKClientType are the only properties here
        /// with PropertyView flags, each readable, writable and visible on lists in the "default"
        /// view. The flag name VisbileOnList is spelled as the enum declares it.
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnList | ViewFlag.CanWrite, "default")]
        [StringType("assembly_name", "SDK程序集标识", 20, 100)]
        [Text("SDK程序集标识")]
        public string AssemblyName { get; set; }

        [StringType("assembly_version", "SDK程序集版本", 22, 20)]
        [Text("SDK程序集版本")]
        public string AssemblyVersion { get; set; }

        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnList | ViewFlag.CanWrite, "default")]
        [StringType("assembly_title", "SDK程序集标题", 24, 50)]
        [Text("SDK程序集标题")]
        public string AssemblyTitle { get; set; }


        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnList | ViewFlag.CanWrite, "default")]
        [StringType("product_name", "SDK程序集产品名称", 26, 100)]
        [Text("SDK程序集产品名称")]
        public string ProductName { get; set; }


        [PropertyView(ViewFlag.CanRead | ViewFlag.VisbileOnList | ViewFlag.CanWrite, "default")]
        [StringType("sdk_client_type", "SDK客户端类名称", 27, 100)]
        [Text("SDK客户端类名称")]
        public string SDKClientType { get; set; }

        /// <summary>
        /// Because ClientSecret is marked Obsolete, any code that reads or writes it gets a
        /// compiler warning. The attribute message points to Authorization instead.
        /// </summary>
        [Obsolete("将不再支持，请使用Authorization代替")]
        [StringType("client_secret", "客户端秘钥", 29, 200)]
        public string ClientSecret { get; set; }

        /// <summary>
        /// ClientId, Authorization, LoginUrl and ClientSecret carry no Text attribute, unlike the
        /// other properties of this class.
        /// </summary>
        [StringType("client_id", "客户端ID", 28, 150)]
        public string ClientId { get; set; }

        [StringType("auth", "客户端授权", 30, 200)]
        public string Authorization { get; set; }

        [StringType("login_url", "客户端登录地址", 32, 100)]
        public string LoginUrl { get; set; }

        [StringType("extranet_endpoint", "外网地址", 36, 200)]
        [Text("外网地址")]
        public string ExtranetEndpoint { get; set; }

        [StringType("intranet_endpoint", "内网地址", 38, 200)]
        [Text("内网地址")]
        public string IntranetEndpoint { get; set; }

        /// <summary>
        /// IsLocked is a bool declared with IntegerType, so it is described as an integer column.
        /// </summary>
        [IntegerType("is_locked", "锁定", 40, 10)]
        [Text("锁定")]
        public bool IsLocked { get; set; }

        [IntegerType("sort_index", "排序号", 42, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }

        /// <summary>
        /// This is an explicit interface implementation, so Key is reachable this way only through
        /// an ISDKReference reference. It returns the Key inherited from BizObjectBase.
        /// </summary>
        string ISDKReference.Key => base.Key;

        #endregion
    }
}
