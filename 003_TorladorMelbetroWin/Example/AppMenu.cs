using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Win.Example
{
    /// <summary>
    /// A menu of an application, an ORM model in the shape of the Admin plug-in's (011) Menu, whose
    /// page and config look-ups stand in net10.0-only parts.
    /// </summary>
    [Serializable]
    [Table("应用菜单", "example_menu")]
    public class AppMenu : BizObjectBase
    {
        [StringType("code", "编码", 26, 50)]
        [Text("编码")]
        public string Code { get; set; }

        [StringType("text", "文字", 28, 50)]
        [Text("文字")]
        public string Text { get; set; }

        [IntegerType("width", "菜单文本宽度", 32, 10, 200)]
        [Text("菜单文本宽度")]
        public int Width { get; set; }

        [IntegerType("enable", "可用", 40, 10, 1)]
        [Text("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// A [BitEnum] enum: edited with the flag editor.
        /// </summary>
        [IntegerType("env", "适用环境", 42, 10)]
        [Text("适用环境")]
        public EnvVersion Env { get; set; }
    }
}
