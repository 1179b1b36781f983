using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.Developer.Core;
namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// API控制类 |WEBAPI DESC|
    /// </summary>	
    [Serializable]
    [CURD(ModelCURDFlag.Read, typeof(Torlador.Melbetro.Developer.Controllers.DevopsController), false)]
    [Table("控制类", "dev_controller")]
    class Controller : DevModelBase
    {
        #region 属性
        /// <summary>
        /// 模块ID
        /// </summary>
        [StringType("guid", "GUID", 20, 50)]
        [Text("GUID", LangCode.zh_CN)]
        [PropertyView(ViewFlag.VisbileOnList | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail)]
        public string GUID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [StringType("name", "名称", 22, 100)]
        [Text("名称", LangCode.zh_CN)]
        [PropertyView(ViewFlag.VisbileOnList | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail)]
        public string Name { get; set; }

        /// <summary>
        /// 短名称
        /// </summary>
        [StringType("s_name", "短名称", 24, 20)]
        [Text("短名称", LangCode.zh_CN)]
        [PropertyView(ViewFlag.VisbileOnList | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail)]
        public string ShortName { get; set; }

        /// <summary>
        /// 全名
        /// </summary>
        [StringType("full_name", "全名", 26, 100)]
        [Text("全名", LangCode.zh_CN)]
        [PropertyView(ViewFlag.VisbileOnList | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail)]
        public string FullName { get; set; }

        /// <summary>
        /// 基类
        /// </summary>
        [StringType("base_type", "页面基类", 28, 100)]
        [Text("页面基类", LangCode.zh_CN)]
        public string BaseClass { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [StringType("desc", "说明", 30, 100)]
        [Text("说明", LangCode.zh_CN)]
        public string Description { get; set; }

        /// <summary>
        /// 区域路径
        /// </summary>
        [StringType("area_p", "区域路径", 32, 20)]
        [Text("区域路径", LangCode.zh_CN)]
        [PropertyView(ViewFlag.VisbileOnList | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail)]
        public string AreaPath { get; set; }

        /// <summary>
        /// 路由模板
        /// </summary>
        [StringType("tpl", "路由模板", 34, 50)]
        [Text("路由模板", LangCode.zh_CN)]
        public string Template { get; set; }

        /// <summary>
        /// 访问级别
        /// </summary>
        [StringType("level", "访问级别", 36, 50)]
        [Text("访问级别", LangCode.zh_CN)]
        public ApiAccessLevel AccessLevel { get; set; } = ApiAccessLevel.Private;

        /// <summary>
        /// 可访问范围
        /// </summary>
        [StringType("scope", "可访问范围", 38, 50)]
        [Text("可访问范围", LangCode.zh_CN)]
        public ApiAccessScope AccessScope { get; set; }

        /// <summary>
        /// 用途类型
        /// </summary>
        [StringType("u_type", "API用途", 40, 50)]
        [Text("API用途", LangCode.zh_CN)]
        public ApiUsingType UsingType { get; set; }

        /// <summary>
        /// 程序集名称
        /// </summary>
        [StringType("assembly_name", "程序集名称", 42, 100)]
        [Text("程序集名称", LangCode.zh_CN)]
        public string AssemblyName { get; set; }

        #endregion
    }
}
