/*
 * Describes one configurable UI page of the console application, persisted to admin_page with key
 * column id and deletion type BooleanCheck, with PageAopService attached through UsingModelAop.
 * UnionAppId and BaseClass take their values from SysConfig rows filtered by Group. ConfigJson is
 * tagged as a file field of kind PageJsonOrHtml, and PageNO carries the Unique view flag. The last
 * four properties, IsForm, IsList, IsDialog and IsPage, store nothing themselves. Each is a
 * getter-only flag computed from Type on every read and declared as a redundant Boolean column, so
 * it changes whenever Type changes and cannot be set directly. Menu.PageId refers to a Page by its
 * Id.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.ModelAop;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    /// <summary>
    /// 控制台应用==UI页面模型类
    /// </summary>
    [Serializable]
    [Table("【控制台应用】系统UI页面配置", "admin_page", "id", DeleteType.BooleanCheck)]
    [UsingModelAop(typeof(PageAopService))]
    internal class Page : BizObjectBase
    {
        /// <summary>
        /// 前端应用ID
        /// </summary>
        [ForeignerValue(typeof(SysConfig), "Value", "选择页面基类", new[] { "Text", "Code", "Value" },
            "Group", "Equals", ConfigGroupType.UnionAppId)]
        [StringType("union_app_id", "前端应用ID", 22, 50)]
        [Text("前端应用ID")]
        public string UnionAppId { get; set; }
        
        /// <summary>
        /// 页面编号
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail | ViewFlag.Unique, "default")]
        [StringType("page_no", "页面编号", 24, 10)]
        [Text("页面编号")]
        public string PageNO { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [StringType("name", "名称", 26, 50)]
        [Text("名称")]
        public string Name { get; set; }
        
        /// <summary>
        /// 描述
        /// </summary>
        [StringType("desc", "描述", 28, 250)]
        [Text("描述")]
        public string Description { get; set; }

        /// <summary>
        /// 页面类型
        /// </summary>
        [StringType("type", "页面类型", 30, 10)]
        [Text("页面类型")]
        public PageType Type { get; set; }

        /// <summary>
        /// 对象模型类
        /// </summary>
        [StringType("model_type", "对象模型类(ModelType)", 32, 50)]
        [Text("对象模型类")]
        public string ModelType { get; set; }
        
        /// <summary>
        /// 窗体高度
        /// </summary>
        [StringType("height", "高度", 34, 10)]
        [Text("窗体高度")]
        public int Height { get; set; }

        /// <summary>
        /// 窗体宽度
        /// </summary>
        [StringType("width", "宽度", 36, 10)]
        [Text("窗体宽度")]
        public int Width { get; set; }
        
        /// <summary>
        /// 窗体展示位置
        /// </summary>
        [StringType("position", "窗体展示位置(Dialog Position,仅窗体类型有效)", 38, 10)]
        [Text("窗体展示位置")]
        public FormPositionType Position { get; set; }

        /// <summary>
        /// 页面基类
        /// </summary>
        [ForeignerValue(typeof(SysConfig), "Value", "选择页面基类", new[] { "Text", "Code", "Value" },
            "Group", "Equals", ConfigGroupType.ClassName)]
        [StringType("base_type", "页面基类", 40, 100)]
        [Text("页面基类")]
        public string BaseClass { get; set; }
        
        /// <summary>
        /// 页面类型名称
        /// </summary>
        [StringType("view_type", "页面类型名称(静态化使用)", 46, 150)]
        [Text("页面类型名称(静态化使用)")]
        public string ClassName { get; set; }

        /// <summary>
        /// 发布路径
        /// </summary>
        [StringType("path", "发布路径(静态化使用)", 48, 50)]
        [Text("发布路径(静态化使用)")]
        public string Path { get; set; }

        /// <summary>
        /// 可用
        /// </summary>
        [IntegerType("enable", "可用", 54, 10)]
        [Text("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// 适用环境
        /// </summary>
        [IntegerType("group", "适用环境", 56, 10)]
        [Text("适用环境")]
        public EnvVersion Env { get; set; }

        /// <summary>
        /// 配置Json
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
        [FileField(ApplicationFileType.PageJsonOrHtml)]
        [TextType("config_json", "配置数据", 58, 256)]
        [Text("配置数据")]
        public string ConfigJson { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }

        /// <summary>
        /// 静态化页面通用配置冗余属性：是表单
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
        [RedundanceProperty("is_form", "是表单", 500, 300, BaseDataType.Boolean)]
        public bool IsForm {
            // True only for FormDialog and FormPage. The flags overlap: a FormDialog page reads
            // both IsForm and IsDialog as true, and a FormPage reads both IsForm and IsPage as
            // true, while IsList stays false for both.
            get => Type == PageType.FormDialog || Type == PageType.FormPage;
        }
        
        /// <summary>
        /// 静态化页面通用配置冗余属性：是列表
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
        [RedundanceProperty("is_list", "是列表", 500, 300, BaseDataType.Boolean)]
        public bool IsList {
            // ListPage is the enum's zero value, which is also the default of an
            // unset Type. A Page whose Type was never assigned therefore reports as a list. Apart
            // from that, only ListDialog and ChooseDialog count as lists here.
            get =>  Type == PageType.ListDialog || Type == PageType.ListPage || Type == PageType.ChooseDialog;
        }
        
        /// <summary>
        /// 静态化页面通用配置冗余属性：是对话框
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
        [RedundanceProperty("is_dialog", "是对话框", 500, 300, BaseDataType.Boolean)]
        public bool IsDialog {
            // Covers the four dialog kinds named here. ChooseDialog is counted both here and by
            // IsList, so a choose dialog reports IsDialog and IsList true while IsForm and IsPage
            // stay false. A ListDialog likewise reports IsDialog and IsList true.
            get =>  Type == PageType.ChooseDialog || Type == PageType.Dialog 
                                                  || Type == PageType.FormDialog || Type == PageType.ListDialog;
        }
        
        /// <summary>
        /// 静态化页面通用配置冗余属性：是页面
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnDetail, "default")]
        [RedundanceProperty("is_page", "是页面", 500, 300, BaseDataType.Boolean)]
        public bool IsPage {
            // Across the seven PageType values named in these getters, each lands in exactly one
            // of IsDialog and IsPage, so for those types the two flags are complements. Because
            // ListPage is the unset default, a Page with no assigned Type reads IsPage and IsList
            // true and IsForm and IsDialog false. Plain Page and plain Dialog are matched only by
            // IsPage or IsDialog, never by IsForm or IsList.
            get =>  Type == PageType.Page || Type == PageType.FormPage || Type == PageType.ListPage;
        }
    }
}
