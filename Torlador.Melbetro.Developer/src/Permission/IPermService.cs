/*
 * Declares the permission service contract, plus a PermType enum that names three kinds of
 * permission: API, page and page button. Its methods create the permission tables, register APIs,
 * roles, pages and page buttons, and build the menu list for a role.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.DBServices;

namespace Torlador.Melbetro.Permission
{
    /// <summary>
    /// A page button is scoped to a page, since AddPageButton needs the Page it belongs to.
    /// </summary>
    public enum PermType
    {
        /// <summary>
        /// 接口权限
        /// </summary>
        Api,
        /// <summary>
        /// 页面权限
        /// </summary>
        Page,
        /// <summary>
        /// 页面按钮权限
        /// </summary>
        PageButton,
    }

    /// <summary>
    /// 权限操作
    /// </summary>
    public interface IPermService : Core.IService
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="drop">操作表存在的方式</param>
        void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop);
        /// <summary>
        /// Registers an API path under a group with display text and returns the new Api. By
        /// default, version is "1.0"; session, log and enable are on; thread and block are off;
        /// level and desc are empty.
        /// </summary>
        Api AddApi(string path,
            string group,
            string text,
            string version = "1.0",
            string level = "",
            bool session = true,
            bool log = true,
            bool thread = false,
            bool block = false,
            string desc = "",
            bool enable = true);
        /// <summary>
        /// 添加角色
        /// </summary>
        Role AddRole(string name,
            string desc = "",
            bool enable = true,
            string orgId = "");
        /// <summary>
        /// 添加页面
        /// </summary>
        Page AddPage(string name,
            string text,
            string code,
            string viewType = "",
            string icon = "",
            string modelType = "",
            string serviceName = "",
            string desc = "",
            bool enable = true);
        /// <summary>
        /// 添加页面按钮
        /// </summary>
        PageButton AddPageButton(Page page, string name, string text, string desc = "", bool enable = true);
        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        JsonObject[] GetMenuList(Role role);
    }
}
