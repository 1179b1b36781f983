namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// The names are parsed from route values and query strings, so renaming a member breaks
    /// existing preview URLs; TemplatePage has no preview builder in DefinePage.
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// 列表页面
        /// </summary>
        ListPage,
        /// <summary>
        /// 列表对话框
        /// </summary>
        ListDialog,
        /// <summary>
        /// 录入表单
        /// </summary>
        FormPage,
        /// <summary>
        /// 录入对话框
        /// </summary>
        FormDialog,
        /// <summary>
        /// 文件夹视图页面
        /// </summary>
        FolderViewPage,
        /// <summary>
        /// 文件夹视图对话框
        /// </summary>
        FolderViewDialog,
        /// <summary>
        /// 模板页面
        /// </summary>
        TemplatePage
    }
}
