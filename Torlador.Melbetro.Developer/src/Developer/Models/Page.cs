/*
 * Describes one page configuration record for the ORM. The Table attribute maps the class to the
 * dev_page table with id and key columns and hard deletion. Each property carries a column
 * attribute (name, label, a number and, for strings, a maximum length) plus a Text label for
 * en_US, and ControllerKey is tied to Controller's Id through ForeignerKey, shown with its Title.
 * The class also exposes its sharing fields through an explicit IMetaProperty implementation.
 * There, title, description and image fall back to the ordinary page fields when the sharing value
 * is blank, while the other members pass their values through unchanged.
 */
using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Obroren;

namespace Torlador.Melbetro.Developer.Models
{

    /// <summary>
    /// 页面
    /// </summary>
    [Table("控制类页面方案配置", "dev_page", "id", "key", deleteType: DeleteType.Delete)]
    [Serializable]
    internal class Page : BizObjectBase, IObrorenPage, IMetaProperty
    {

        /// <summary>
        /// 控制器主键
        /// </summary>
        [ForeignerKey(typeof(Controller), "{{=Title}}", "Id")]
        [StringType("ctrl_key", "Controller主键", 22, 40)]
        [Text("Controller主键", langCode: LangCode.en_US)]
        public string ControllerKey { get; set; } = "";

        /// <summary>
        /// 控制器全名
        /// </summary>
        [StringType("full_name", "全名", 24, 100)]
        [Text("全名", langCode: LangCode.en_US)]
        public string ControllerFullName { get; set; } = "";

        /// <summary>
        /// 绑定域名
        /// </summary>
        [StringType("bind_dn", "绑定域名", 26, 50)]
        [Text("绑定域名", langCode: LangCode.en_US)]
        public string BindDomainName { get; set; } = "";

        /// <summary>
        /// 页面名
        /// </summary>
        [StringType("p_name", "名称", 28, 100)]
        [Text("名称", langCode: LangCode.en_US)]
        public string PageName { get; set; } = "";

        /// <summary>
        /// 页面Html文件名
        /// </summary>
        [StringType("h_name", "Html文件名", 30, 100)]
        [Text("Html文件名", langCode: LangCode.en_US)]
        public string HtmlFileName { get; set; } = "";

        /// <summary>
        /// 页面类型名
        /// </summary>
        [StringType("c_name", "页面类", 32, 100)]
        [Text("页面类", langCode: LangCode.en_US)]
        public string ClassName { get; set; } = "";

        /// <summary>
        /// 母板类类名
        /// </summary>
        [StringType("mc_name", "母板类", 34, 100)]
        [Text("母板类", langCode: LangCode.en_US)]
        public string MasterClassName { get; set; } = "";

        /// <summary>
        /// 页面配置的数据Code
        /// </summary>
        [StringType("p_config_code", "配置数据Code", 35, 50)]
        [Text("配置数据Code", langCode: LangCode.en_US)]
        public string PageConfigCode { get; set; } = "";

        /// <summary>
        /// 页面配置数据
        /// </summary>
        [StringType("p_config", "配置数据", 36, 250)]
        [Text("配置数据", langCode: LangCode.en_US)]
        public string PageConfig { get; set; } = "";

        /// <summary>
        /// 页面数据Code
        /// </summary>
        [StringType("data_code", "页面数据Code", 37, 50)]
        [Text("页面数据", langCode: LangCode.en_US)]
        public string PageDataCode { get; set; }

        /// <summary>
        /// 页面数据 数据库存储Json格式的字符串
        /// </summary>
        [StringType("data", "页面数据", 38, 250)]
        [Text("页面数据", langCode: LangCode.en_US)]
        public string PageData { get; set; }

        /// <summary>
        /// 页面标题
        /// </summary>
        [StringType("title", "页面标题", 40, 100)]
        [Text("页面标题", langCode: LangCode.en_US)]
        public string Title { get; set; } = "";

        /// <summary>
        /// 关键字
        /// </summary>
        [StringType("kew_w", "关键字", 42, 100)]
        [Text("关键字", langCode: LangCode.en_US)]
        public string Keywords { get; set; } = "";

        /// <summary>
        /// 说明
        /// </summary>
        [Text("说明", langCode: LangCode.en_US)]
        [StringType("desc", "说明", 44, 100)]
        public string Description { get; set; } = "";

        /// <summary>
        /// 预加载图片
        /// </summary>
        [StringType("bg", "预加载图片", 46, 100)]
        [Text("预加载图片", langCode: LangCode.en_US)]
        public string PreloadImage { get; set; } = "";

        /// <summary>
        /// SDK地址
        /// </summary>
        [StringType("sdk_url", "SDK地址", 48, 100)]
        [Text("SDK地址", langCode: LangCode.en_US)]
        public string SdkUrl { get; set; } = "";

        /// <summary>
        /// 数据请求地址
        /// </summary>
        [StringType("data_url", "数据地址", 50, 100)]
        [Text("数据地址", langCode: LangCode.en_US)]
        public string DataUrl { get; set; } = "";
        /// <summary>
        /// 禁用
        /// </summary>
        [IntegerType("disabled", "禁用", 52)]
        [Text("禁用", langCode: LangCode.en_US)]
        public bool Disabled { get; set; }
        /// <summary>
        /// 锁定
        /// </summary>
        [IntegerType("locked", "锁定", 54)]
        [Text("锁定", langCode: LangCode.en_US)]
        public bool Locked { get; set; }
        /// <summary>
        /// 分享图片
        /// </summary>
        [StringType("og_img", "封面图片", 66, 200)]
        [Text("封面图片", langCode: LangCode.en_US)]
        public string OgImage { get; set; } = "";

        /// <summary>
        /// 作者
        /// </summary>
        [StringType("og_author", "作者", 68, 100)]
        [Text("作者", langCode: LangCode.en_US)]
        public string OgAuthor { get; set; } = "";

        /// <summary>
        /// 地址
        /// </summary>
        [StringType("og_url", "地址", 70, 200)]
        [Text("地址", langCode: LangCode.en_US)]
        public string OgUrl { get; set; } = "";

        /// <summary>
        /// 发布日期
        /// </summary>
        [StringType("og_re_date", "发布日期", 72, 20)]
        [Text("发布日期", langCode: LangCode.en_US)]
        public string OgReleaseDate { get; set; } = "";

        /// <summary>
        /// 网站名称
        /// </summary>
        [StringType("og_site_name", "网站名称", 74, 100)]
        [Text("网站名称", langCode: LangCode.en_US)]
        public string OgSiteName { get; set; } = "";

        /// <summary>
        /// 类型
        /// </summary>
        [StringType("og_type", "页面类型", 64, 40)]
        [Text("页面类型", langCode: LangCode.en_US)]

        public OgType OgType { get; set; }

        /// <summary>
        /// 分享标题
        /// </summary>
        [StringType("og_title", "分享标题", 60, 100)]
        [Text("分享标题", langCode: LangCode.en_US)]
        public string OgTitle { get; set; }

        /// <summary>
        /// 分享介绍
        /// </summary>
        [StringType("og_desc", "分享介绍", 62, 200)]
        [Text("分享介绍", langCode: LangCode.en_US)]
        public string OgDescription { get; set; }

        /// <summary>
        /// 视频地址
        /// </summary>
        [StringType("og_vid_src", "视频地址", 78, 200)]
        [Text("视频地址", langCode: LangCode.en_US)]
        public string OgVideosrc { get; set; } = "";

        /// <summary>
        /// 音频地址
        /// </summary>
        [StringType("og_aud_src", "音频地址", 80, 200)]
        [Text("音频地址", langCode: LangCode.en_US)]
        public string OgAudiosrc { get; set; } = "";

        /// <summary>
        /// 语言
        /// </summary>
        [StringType("og_locale", "语言", 82, 50)]
        [Text("语言", langCode: LangCode.en_US)]
        public string OgLocale { get; set; } = "";

        /// <summary>
        /// The enum is returned as stored, and no fallback applies to the type.
        /// </summary>
        OgType IMetaProperty.Type => OgType;

        /// <summary>
        /// Explicit interface members are reachable only through an IMetaProperty reference, so
        /// Page.Title on its own still means the plain page title, not this resolved value.
        /// </summary>
        string IMetaProperty.Title
        {
            get
            {
                // IsNullOrEmpty covers both a null OgTitle (it has no initializer, so a fresh
                // object starts null) and an empty one. Example: OgTitle "" with Title "Home"
                // yields "Home", and OgTitle "Spring sale" yields "Spring sale".
                if (!string.IsNullOrEmpty(OgTitle)) return OgTitle;
                // Title defaults to an empty string, so with both fields unset the result is ""
                // rather than null.
                return Title;
            }
        }

        /// <summary>
        /// Follows the same precedence rule as the title: the sharing description wins whenever it
        /// has text.
        /// </summary>
        string IMetaProperty.Description
        {
            get
            {
                // OgDescription also has no initializer, so the null case is the usual one for a
                // newly created page. A whitespace-only value counts as text and is returned as
                // is.
                if (!string.IsNullOrEmpty(OgDescription)) return OgDescription;
                // Description starts as "", so this fallback yields null only if Description was
                // set to null explicitly.
                return Description;
            }
        }

        /// <summary>
        /// The image falls back to PreloadImage, so a page that has only a preload image still
        /// supplies an image here.
        /// </summary>
        string IMetaProperty.Image
        {
            get
            {
                // Example: OgImage "" with PreloadImage "bg.png" yields "bg.png", while any
                // non-empty OgImage takes precedence.
                if (!string.IsNullOrEmpty(OgImage)) return OgImage;
                // When both are empty the result is "", since both properties default to empty
                // strings.
                return PreloadImage;
            }
        }

        /// <summary>
        /// This and the following members map one-to-one onto their sharing fields with no
        /// fallback, so an empty OgAuthor stays empty even when other page fields hold values.
        /// </summary>
        string IMetaProperty.Author => OgAuthor;

        string IMetaProperty.Url => OgUrl;

        string IMetaProperty.ReleaseDate => OgReleaseDate;

        string IMetaProperty.SiteName => OgSiteName;

        string IMetaProperty.Videosrc => OgVideosrc;

        string IMetaProperty.Audiosrc => OgAudiosrc;

        /// <summary>
        /// OgLocale is returned as stored, and nothing here checks its format.
        /// </summary>
        string IMetaProperty.Locale => OgLocale;
    }
}
