/*
 * Defines the persisted record for one console-application menu entry. The Table attribute maps
 * the class to admin_menu with key column id and deletion type BooleanCheck. Each property's type
 * attribute names its column and caption. Two properties get pickers through attributes rather
 * than code. UnionAppId takes its value from SysConfig rows whose Group equals
 * ConfigGroupType.UnionAppId. PageId stores the Id of a Page and shows its Name, with a filter
 * that pairs Page.UnionAppId with the template {{=UnionAppId}}. The class holds no logic of its
 * own, so loading, saving and deleting are left to BizObjectBase and the ORM that reads these
 * attributes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Admin.Models
{
    /// <summary>
    /// 控制台应用==菜单模型类
    /// </summary>
    [Serializable]
    [Table("【控制台应用】系统菜单", "admin_menu", "id", "key", DeleteType.BooleanCheck)]
    public class Menu : BizObjectBase
    {
        /// <summary>
        /// 前端应用ID
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnList | ViewFlag.VisbileOnDetail, "default")]
        [ForeignerValue(typeof(SysConfig), "Value", "选择页面基类", new[] { "Text", "Code", "Value" },
            "Group", "Equals", ConfigGroupType.UnionAppId)]
        [StringType("un_app_id", "前端应用ID", 24, 50)]
        [Text("前端应用ID")]
        public string UnionAppId { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [StringType("code", "编码", 26, 50)]
        [Text("编码")]
        public string Code { get; set; }

        /// <summary>
        /// 文字
        /// </summary>
        [StringType("text", "文字", 28, 50)]
        [Text("文字")]
        public string Text { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [StringType("icon", "图标", 30, 20)]
        [Text("图标")]
        public string Icon { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [IntegerType("width", "菜单文本宽度", 32, 10, 200)]
        [Text("菜单文本宽度")]
        public int Width { get; set; }

        /// <summary>
        /// 页面ID
        /// </summary>
        [PropertyView(ViewFlag.CanRead | ViewFlag.CanWrite | ViewFlag.VisbileOnList | ViewFlag.VisbileOnDetail, "default")]
        [ForeignerKey(typeof(Page), "Name", "Id", false, "选择页面",
            new[] { "PageNO", "UnionAppId", "Name", "ClassName", "Description" },
            "UnionAppId", "equals", "{{=UnionAppId}}")]
        [IntegerType("page_id", "页面Id", 34, 13)]
        [Text("页面Id")]
        public long PageId { get; set; }

        /// <summary>
        /// 菜单可用
        /// </summary>
        [IntegerType("enable", "可用", 40, 10, 1)]
        [Text("可用")]
        public bool Enable { get; set; }

        /// <summary>
        /// 适用环境
        /// </summary>
        [IntegerType("group", "适用环境", 42, 10)]
        [Text("适用环境")]
        public EnvVersion Env { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [IntegerType("sort_index", "排序号", 499, 10)]
        [Text("排序号")]
        public int SortIndex { get; set; }

        #region 构造函数

        /// <summary>
        /// Public parameterless constructor that leaves every property at its default: Width,
        /// PageId and SortIndex are 0, Enable is false, and the strings are null.
        /// </summary>
        public Menu(){}
        /// <summary>
        /// Has the (SerializationInfo, StreamingContext) shape that .NET serialization calls when
        /// it deserializes a type implementing ISerializable. It does nothing itself, so restoring
        /// the properties declared here is left entirely to BizObjectBase.
        /// </summary>
        public Menu(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        #endregion
    }
}
