/*
 * Defines the stored record for a controller page scheme, mapped to table dev_page_c, with each
 * property tied to a column by its attributes. It holds the page's identity (controller key, HTML
 * file, page and master class names, configuration and data strings), its SEO text, two flags, and
 * a set of share (Og) fields. It implements IMetaProperty explicitly. Title, description and image
 * use the Og value when it is non-empty and otherwise fall back to the plain page fields. The
 * other meta members return their Og value unchanged. The CURD attribute on the class names
 * ModelCURDFlag.Read and DevopsController.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer.Core;
using System;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 页面配置模型
    /// <para>业务模型</para>
    /// </summary>
    [Serializable]
    [TableAttribute("控制类页面方案配置", "dev_page_c")]
    #region 接口声明
    [WebApi.Attributes.CURDAttribute(ModelCURDFlag.Read, typeof(DevopsController))]
    #endregion
    class ControllerPage : DevModelBase, WebApi.Obroren.IObrorenPage, WebApi.Core.IMetaProperty
    {
        #region 属性
        /// <summary>
        /// Controller主键
        /// </summary>
        [ForeignerKeyAttribute(typeof(Controller), "{{=Title}}", "Id", false, "")]
        [StringTypeAttribute("ctrl_key", "Controller主键", 22, 40)]
        [TextAttribute("Controller主键")]
        public string ControllerKey { get; set; } = "";

        /// <summary>
        /// 全名
        /// </summary>
        [StringTypeAttribute("full_name", "全名", 24, 100)]
        [TextAttribute("全名")]
        public string ControllerFullName { get; set; } = "";

        /// <summary>
        /// 绑定域名
        /// </summary>
        [StringTypeAttribute("bind_dn", "绑定域名", 26, 50)]
        [TextAttribute("绑定域名")]
        public string BindDomainName { get; set; } = "";

        /// <summary>
        /// 页面名称
        /// </summary>
        [StringTypeAttribute("p_name", "名称", 28, 100)]
        [TextAttribute("名称")]
        public string PageName { get; set; } = "";

        /// <summary>
        /// html文件名
        /// </summary>
        [StringTypeAttribute("h_name", "Html文件名", 30, 100)]
        [TextAttribute("Html文件名")]
        public string HtmlFileName { get; set; } = "";

        /// <summary>
        /// 页面类名称
        /// </summary>
        [StringTypeAttribute("c_name", "页面类", 32, 100)]
        [TextAttribute("页面类")]
        public string ClassName { get; set; } = "";

        /// <summary>
        /// 母板页面类名称
        /// </summary>
        [StringTypeAttribute("mc_name", "母板类", 34, 100)]
        [TextAttribute("母板类")]
        public string MasterClassName { get; set; } = "";

        /// <summary>
        /// 页面配置Code
        /// </summary>
        [StringTypeAttribute("p_config_code", "配置数据Code", 35, 50)]
        [TextAttribute("配置数据Code")]
        public string PageConfigCode { get; set; } = "";

        /// <summary>
        /// 页面配置
        /// </summary>
        [StringTypeAttribute("p_config", "配置数据", 36, 250)]
        [TextAttribute("配置数据")]
        public string PageConfig { get; set; } = "";

        /// <summary>
        /// 页面Code
        /// </summary>
        [StringTypeAttribute("data_code", "页面数据Code", 37, 50)]
        [TextAttribute("页面数据")]
        public string PageDataCode { get; set; }

        /// <summary>
        /// 页面数据
        /// </summary>
        [StringTypeAttribute("data", "页面数据", 38, 250)]
        [TextAttribute("页面数据")]
        public string PageData { get; set; }

        /// <summary>
        /// 页面标题
        /// </summary>
        [StringTypeAttribute("title", "页面标题", 40, 100)]
        [TextAttribute("页面标题")]
        public string Title { get; set; } = "";

        /// <summary>
        /// Page keywords; no IMetaProperty member reads this property, so it takes no part in the
        /// share metadata fallbacks below.
        /// </summary>
        [StringTypeAttribute("kew_w", "关键字", 42, 100)]
        [TextAttribute("关键字")]
        public string Keywords { get; set; } = "";

        /// <summary>
        /// Fallback for IMetaProperty.Description; its "" default means the interface yields ""
        /// rather than null when neither this nor OgDescription is set.
        /// </summary>
        [StringTypeAttribute("desc", "说明", 44, 100)]
        [TextAttribute("说明")]
        public string Description { get; set; } = "";

        /// <summary>
        /// Also the fallback for IMetaProperty.Image, so a page with no dedicated share image
        /// exposes its preload image instead.
        /// </summary>
        [StringTypeAttribute("bg", "预加载图片", 46, 100)]
        [TextAttribute("预加载图片")]
        public string PreloadImage { get; set; } = "";

        /// <summary>
        /// Stored only; nothing in this class reads SdkUrl or DataUrl.
        /// </summary>
        [StringTypeAttribute("sdk_url", "SDK地址", 48, 100)]
        [TextAttribute("SDK地址")]
        public string SdkUrl { get; set; } = "";

        [StringTypeAttribute("data_url", "数据地址", 50, 100)]
        [TextAttribute("数据地址")]
        public string DataUrl { get; set; } = "";

        /// <summary>
        /// 禁用
        /// </summary>
        [IntegerTypeAttribute("disabled", "禁用", 52)]
        [TextAttribute("禁用")]
        public bool Disabled { get; set; }

        /// <summary>
        /// 锁定
        /// </summary>
        [IntegerTypeAttribute("locked", "锁定", 54)]
        [TextAttribute("锁定")]
        public bool Locked { get; set; }

        /// <summary>
        /// Enum-typed but declared with StringTypeAttribute, unlike the bool flags above, which use
        /// IntegerTypeAttribute. Its third attribute argument, 64, sits between OgDescription (62)
        /// and OgImage (66).
        /// </summary>
        [StringTypeAttribute("og_type", "页面类型", 64, 40)]
        [TextAttribute("页面类型")]
        public WebApi.Core.OgType OgType { get; set; }

        /// <summary>
        /// Explicit implementation, so this is reached only through an IMetaProperty reference; on
        /// a ControllerPage reference, Title is the stored page title. OgTitle starts null, which
        /// IsNullOrEmpty treats like "". Example: OgTitle null and Title "Home" gives "Home";
        /// OgTitle "Sale" gives "Sale".
        /// </summary>
        string WebApi.Core.IMetaProperty.Title => !string.IsNullOrEmpty(OgTitle) ? OgTitle : this.Title;

        /// <summary>
        /// Same rule as Title: OgDescription, which is null until set, wins only when it is
        /// non-empty.
        /// </summary>
        string WebApi.Core.IMetaProperty.Description => !string.IsNullOrEmpty(OgDescription) ? OgDescription : this.Description;
        /// <summary>
        /// OgImage defaults to "", so a new page falls through to PreloadImage; if both are empty
        /// the result is "".
        /// </summary>
        string WebApi.Core.IMetaProperty.Image => !string.IsNullOrEmpty(OgImage) ? OgImage : this.PreloadImage;//图片优先采用自定义分享图片
        /// <summary>
        /// This member and the ones below pass their Og value through with no fallback; those
        /// properties start as "", so an unset one yields "" rather than null unless null is
        /// assigned.
        /// </summary>
        string WebApi.Core.IMetaProperty.Author => OgAuthor;

        string WebApi.Core.IMetaProperty.Url => OgUrl;

        /// <summary>
        /// Returned as stored text; no date parsing or format check happens here.
        /// </summary>
        string WebApi.Core.IMetaProperty.ReleaseDate => OgReleaseDate;

        string WebApi.Core.IMetaProperty.SiteName => OgSiteName;

        string WebApi.Core.IMetaProperty.Videosrc => OgVideosrc;

        string WebApi.Core.IMetaProperty.Audiosrc => OgAudiosrc;

        string WebApi.Core.IMetaProperty.Locale => OgLocale;

        /// <summary>
        /// Returns the enum as is; an unset OgType gives the enum's zero value.
        /// </summary>
        WebApi.Core.OgType WebApi.Core.IMetaProperty.Type => OgType;

        /// <summary>
        /// 分享标题
        /// </summary>
        [StringTypeAttribute("og_title", "分享标题", 60, 100)]
        [TextAttribute("分享标题")]
        public string OgTitle { get; set; }

        /// <summary>
        /// No initializer, so it starts null like OgTitle; the IsNullOrEmpty checks above treat
        /// null and "" alike.
        /// </summary>
        [StringTypeAttribute("og_desc", "分享介绍", 62, 200)]
        [TextAttribute("分享介绍")]
        public string OgDescription { get; set; }

        /// <summary>
        /// Takes priority over PreloadImage in IMetaProperty.Image whenever it is non-empty, so
        /// setting it changes the shared image without touching the preload image.
        /// </summary>
        [StringTypeAttribute("og_img", "封面图片", 66, 200)]
        [TextAttribute("封面图片")]
        public string OgImage { get; set; } = "";

        [StringTypeAttribute("og_author", "作者", 68, 100)]
        [TextAttribute("作者")]
        public string OgAuthor { get; set; } = "";

        /// <summary>
        /// Exposed unchanged as IMetaProperty.Url; nothing here derives it from BindDomainName or
        /// HtmlFileName, so it stays "" until set.
        /// </summary>
        [StringTypeAttribute("og_url", "地址", 70, 200)]
        [TextAttribute("地址")]
        public string OgUrl { get; set; } = "";

        [StringTypeAttribute("og_re_date", "发布日期", 72, 20)]
        [TextAttribute("发布日期")]
        public string OgReleaseDate { get; set; } = "";

        [StringTypeAttribute("og_site_name", "网站名称", 74, 100)]
        [TextAttribute("网站名称")]
        public string OgSiteName { get; set; } = "";

        [StringTypeAttribute("og_vid_src", "视频地址", 78, 200)]
        [TextAttribute("视频地址")]
        public string OgVideosrc { get; set; } = "";

        [StringTypeAttribute("og_aud_src", "音频地址", 80, 200)]
        [TextAttribute("音频地址")]
        public string OgAudiosrc { get; set; } = "";

        [StringTypeAttribute("og_locale", "语言", 82, 50)]
        [TextAttribute("语言")]
        public string OgLocale { get; set; } = "";
        #endregion
    }
}
