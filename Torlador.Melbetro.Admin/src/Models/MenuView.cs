/*
 * Extends Menu into the v_admin_menu left-join view, adding an application logo column and three
 * fields taken from the page that PageId points to.
 */
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Admin.Core;


namespace Torlador.Melbetro.Admin.Models
{
    [LeftJoinView("【控制台应用】系统菜单视图", "v_admin_menu", "Id", "Key", "", "")]
    internal partial class MenuView : Menu
    {
        /// <summary>
        /// Hidden on list and detail and left unselected; when shown as a column, it renders as a
        /// centred image whose URL template inserts UnionAppId.
        /// </summary>
        [PropertyView(ViewFlag.HiddenOnList | ViewFlag.HiddenOnDetail | ViewFlag.UnSelected)]
        [RedundanceProperty("un_app_logo", "所属应用", Width = 80)]
        [ColumnViewXtype("image", "http://unapp.logo-host.example/merch/logo/{{=UnionAppId}}.png", TextAlign.Center)]
        [Text("所属应用", Localize = "un_app_logo")]
        public string UnionAppLogo { get; set; }

        /// <summary>
        /// Read through PageId from the page's PageNo; its default text says an empty value means
        /// no permission check.
        /// </summary>
        [ViewField(Path = "PageId", Field = "PageNo", Name = "page_no", DefaultValue = "@#不填默认为无权限验证！#@")]
        [Text("页面编号", Localize = "page_no")]
        public string PageNO { get; set; }

        /// <summary>
        /// Read through PageId from the page's Name.
        /// </summary>
        [ViewField(Path = "PageId", Field = "Name", Name = "page_name")]
        [Text("页面名称", Localize = "page_name")]
        public string PageName { get; set; }

        /// <summary>
        /// Read through PageId from the page's ClassName.
        /// </summary>
        [ViewField(Path = "PageId", Field = "ClassName", Name = "page_class", Localize = "page_class")]
        [Text("页面Class", Localize = "page_class")]
        public string PageClassName { get; set; }
    }
}
