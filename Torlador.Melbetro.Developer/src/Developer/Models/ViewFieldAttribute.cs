using Torlador.Melbetro.ORM.ClassModel;

namespace Torlador.Melbetro.Developer.Models
{
    /// <summary>
    /// 字段展示视图
    /// </summary>
    public enum Views
    {
        PCList,
        PCInsertForm,
        PCUpdateForm,
        PCViewForm,
        PCDeleteForm,
        WinList,
        PhoneList,
        PhoneInsertForm,
        PhoneUpdateForm,
        PhoneDeleteForm,
        PhoneViewForm,
        WpfGrid,
        WinFormView,
        WinFormGrid
    }

    /// <summary>
    /// 字段在哪些视图中展示：列表视图展示为列，表单视图展示为表单项，录入与修改表单可写
    /// (the views become the ORM's property view flags, which the model schemas read)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ViewFieldAttribute : PropertyViewAttribute
    {
        public Views[] Views { get; }

        public ViewFieldAttribute(params Views[] views) : base(ToViewFlag(views))
        {
            Views = views;
        }

        private static ViewFlag ToViewFlag(Views[] views)
        {
            ViewFlag flag = ViewFlag.CanRead;
            foreach (Views view in views)
            {
                switch (view)
                {
                    case Models.Views.PCList:
                    case Models.Views.WinList:
                    case Models.Views.PhoneList:
                    case Models.Views.WpfGrid:
                    case Models.Views.WinFormGrid:
                        flag |= ViewFlag.VisbileOnList;
                        break;
                    case Models.Views.PCInsertForm:
                    case Models.Views.PCUpdateForm:
                    case Models.Views.PhoneInsertForm:
                    case Models.Views.PhoneUpdateForm:
                        flag |= ViewFlag.VisbileOnDetail | ViewFlag.CanWrite;
                        break;
                    default:
                        flag |= ViewFlag.VisbileOnDetail;
                        break;
                }
            }
            return flag;
        }
    }
}
