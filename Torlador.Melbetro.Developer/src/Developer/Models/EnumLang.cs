using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Developer.Controllers;
using Torlador.Melbetro.Developer.Core;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 中文与英文枚举描述对照表
    /// <para>业务模型</para>
    /// </summary>
    [TableAttribute("枚举语言配置", "dev_enum_lang")]
    #region 接口声明
    [WebApi.Attributes.CURDAttribute(ModelCURDFlag.Read, typeof(DevopsController))]
    #endregion
    class EnumLang : DevModelBase
    {
        #region 成员
        /// <summary>
        /// 枚举全名称
        /// </summary>
        [StringTypeAttribute("fullname", "枚举全名称", 20, 100)]
        [TextAttribute("枚举全名称")]
        public string FullName { get; set; }

        /// <summary>
        /// 语言代码
        /// </summary>
        [StringTypeAttribute("lang", "语言代码", 22, 50)]
        [TextAttribute("语言代码")]
        public LangCode Lang { get; set; }

        /// <summary>
        /// 中文文本
        /// </summary>
        [StringTypeAttribute("text_cn", "中文文本", 24, 50)]
        [TextAttribute("中文文本")]
        public string TextCN { get; set; }

        /// <summary>
        /// 目标语言文本
        /// </summary>
        [StringTypeAttribute("text", "目标语言文本", 26, 50)]
        [TextAttribute("目标语言文本")]
        public string Text { get; set; }

        /// <summary>
        /// 中文描述
        /// </summary>
        [StringTypeAttribute("desc_cn", "中文描述", 28, 50)]
        [TextAttribute("中文描述")]
        public string DescriptionCN { get; set; }

        /// <summary>
        /// 描述的多语言描述
        /// </summary>
        [StringTypeAttribute("desc", "目标语言描述", 30, 50)]
        [TextAttribute("目标语言描述")]
        public string Description { get; set; }
        #endregion
    }
}
