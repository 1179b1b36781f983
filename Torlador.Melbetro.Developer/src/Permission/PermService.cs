/*
 * Manages permission data: the five permission entity types, their tables, and a role's menu tree.
 * Each constructor calls MyType.GetType for the five entity types. Static helpers create their
 * tables. AddPage, AddPageButton, AddApi and AddRole share one upsert pattern: look up a record by
 * its natural key with GetObject, then either build a new object marked Added or overwrite the
 * found one and mark it Modified, and finally return whatever SaveObject gives back. GetMenuList
 * reads the role's page permissions through RolePermList and folds the matching pages into a
 * two-level tree by SortCode prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.BizModel;

namespace Torlador.Melbetro.Permission
{
    /// <summary>
    /// 权限服务
    /// </summary>
    public class PermService : BizBaseService, IPermService
    {
        /// <summary>
        /// Set only by the constructor that takes a session; after the parameterless constructor it
        /// stays null, and so does DbSession.
        /// </summary>
        private readonly IDBSession dbSession;

        /// <summary>
        /// 代理类型
        /// </summary>
        public override ServiceProxcy LifeScope { get { return ServiceProxcy.Sington; } }
        protected override IDBSession DbSession { get { return this.dbSession; } }

        public PermService(IDBSession dBSession)
        {
            this.dbSession = dBSession;
            // The same five GetType calls appear in both constructors, so an entity type added
            // here must be added to the parameterless constructor as well.
            MyType.GetType<Page>();
            MyType.GetType<PageButton>();
            MyType.GetType<Api>();
            MyType.GetType<Role>();
            MyType.GetType<RolePermList>();
        }
        public PermService()
        {
            MyType.GetType<Page>();
            MyType.GetType<PageButton>();
            MyType.GetType<Api>();
            MyType.GetType<Role>();
            MyType.GetType<RolePermList>();
        }

        #region 静态供外部调用函数，不参与反射

        /// <summary>
        /// Creates the tables in a fixed order (Api, Page, PageButton, Role, RolePermList), passing
        /// the same existing-table option to each; that option defaults to Drop.
        /// </summary>
        public static void InitialTable(IDBSession dbSession, TableExistOperationType drop = TableExistOperationType.Drop)
        {
            Permission.PermService.InitialTable<Api>(dbSession, drop);
            Permission.PermService.InitialTable<Page>(dbSession, drop);
            Permission.PermService.InitialTable<PageButton>(dbSession, drop);
            Permission.PermService.InitialTable<Role>(dbSession, drop);
            Permission.PermService.InitialTable<RolePermList>(dbSession, drop);
        }
        public static void InitialTable<T>(IDBSession dbSession, TableExistOperationType drop = TableExistOperationType.Drop) where T : BizObjectBase, new()
        {
            MyType.InitialTable<T>(dbSession, drop);
        }
        /// <summary>
        /// Uses this instance's DbSession, so it needs the constructor that takes a session.
        /// </summary>
        public void InitialTable(TableExistOperationType drop = TableExistOperationType.Drop)
        {
            InitialTable(this.DbSession, drop);
        }
        #endregion

        #region 基本信息
        /// <summary>
        /// 添加权限页面
        /// </summary>
        public Page AddPage(
            string name,
            string text,
            string code,
            string viewType = "",
            string icon = "",
            string modelType = "",
            string serviceName = "",
            string desc = "",
            bool enable = true)
        {
            // All three checks use IsNullOrEmpty, so an empty string is rejected just like null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "页面名称不允许为空");
            }
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException("text", "页面标题不允许为空");
            }
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code", "页面排序编码不允许为空");
            }
            // Pages are matched by Name alone, so calling again with the same name updates that
            // page rather than adding a second one.
            var page = base.GetObject<Page>(obj => obj.Name == name);
            if (page == null)
            {
                page = new Page()
                {
                    Name = name,
                    Text = text,
                    Width = 150,
                    ViewType = viewType,
                    SortCode = code,
                    Icon = icon,
                    ModelType = modelType,
                    ServiceName = serviceName,
                    Description = desc,
                    Enable = enable
                };
                page.SetState(ObjectStateType.Added);
            }
            else
            {
                // Every listed field is overwritten, so optional arguments that are left out reset
                // stored values to their defaults, for example Icon becomes "".
                page.Name = name;
                page.Text = text;
                page.ViewType = viewType;
                page.SortCode = code;
                page.Icon = icon;
                page.ModelType = modelType;
                page.ServiceName = serviceName;
                page.Description = desc;
                page.Enable = enable;
                page.SetState(ObjectStateType.Modified);
            }
            return base.SaveObject<Page>(page);
        }

        /// <summary>
        /// 添加页面按钮
        /// </summary>
        public PageButton AddPageButton(Page page, string name, string text, string desc = "", bool enable = true)
        {
            // A button is identified by its name within a page, so the same name can exist on
            // different pages; page must not be null because page.Key is read here.
            var pb = base.GetObject<PageButton>(obj => obj.Name == name && obj.PageKey == page.Key);
            if (pb == null)
            {
                pb = new PageButton()
                {
                    PageKey = page.Key,
                    Name = name,
                    Text = text,
                    Enable = enable,
                    Description = desc
                };
                pb.SetState(ObjectStateType.Added);
            }
            else
            {
                pb.PageKey = page.Key;
                pb.Name = name;
                pb.Text = text;
                pb.Enable = enable;
                pb.Description = desc;
                pb.SetState(ObjectStateType.Modified);
            }
            return base.SaveObject<PageButton>(pb);
        }

        /// <summary>
        /// 添加API权限
        /// </summary>
        public Api AddApi(
            string path,
            string group,
            string text,
            string version = "1.0",
            string level = "",
            bool session = true,
            bool log = true,
            bool thread = false,
            bool block = false,
            string desc = "",
            bool enable = true)
        {
            // An API is matched by Path alone, so a call with a known path and a different group
            // moves that record to the new group.
            Api api = base.GetObject<Api>(obj => obj.Path == path);
            if (api == null)
            {
                // Without explicit arguments, a new API gets version "1.0", session checking and
                // logging on, thread and block off.
                api = new Api()
                {
                    Path = path,
                    Group = group,
                    Text = text,
                    Version = version,
                    Level = level,
                    CheckSession = session,
                    LogEnable = log,
                    InThread = thread,
                    IsBlock = block,
                    Enable = enable,
                    Description = desc
                };
                api.SetState(ObjectStateType.Added);
            }
            else
            {
                api.Path = path;
                api.Group = group;
                api.Text = text;
                api.Version = version;
                api.Level = level;
                api.CheckSession = session;
                api.LogEnable = log;
                api.InThread = thread;
                api.IsBlock = block;
                api.Enable = enable;
                api.Description = desc;
                api.SetState(ObjectStateType.Modified);
            }
            return base.SaveObject<Api>(api);
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        public Role AddRole(string name, string desc = "", bool enable = true, string orgId = "")
        {
            // A role is matched by Name together with OrgId, so one name under two organisations
            // gives two roles; the default OrgId is "".
            Role role = base.GetObject<Role>(obj => obj.Name == name && obj.OrgId == orgId);
            if (role == null)
            {
                role = new Role()
                {
                    Name = name,
                    Description = desc,
                    Enable = enable,
                    OrgId = orgId,
                };
                role.SetState(ObjectStateType.Added);
            }
            else
            {
                role.Name = name;
                role.Description = desc;
                role.Enable = enable;
                role.OrgId = orgId;
                role.SetState(ObjectStateType.Modified);
            }
            return base.SaveObject<Role>(role);
        }
        #endregion

        /// <summary>
        /// 获取权限资源
        /// </summary>
        public JsonObject[] GetMenuList(Role role)
        {
            List<JsonObject> menus = new List<JsonObject>();

            // Selects the PermKey of every RolePermList row that belongs to this role and has type
            // Page; WhereIn below uses this selection as the set of allowed page keys.
            var select = MyType.GetDBOperator<RolePermList>()
                .Select(obj => obj.PermKey).Where(obj => obj.RoleKey == role.Key && obj.PermType == PermType.Page)
                .View("A");

            // Only enabled pages are kept, and they come sorted ascending by SortCode, which the
            // grouping loop below depends on.
            var pages = MyType.GetDBOperator<Page>()
                .Select()
                .WhereIn(obj => obj.Key, select)
                .Where(obj => obj.Enable == true)
                .OrderBy(obj => obj.SortCode, SortType.ASC)
                .Execute<DataTable>().ConvertToBizObjects<Page>();

            // children collects entries for the current top-level menu, and sortCode holds that
            // menu's code.
            List<JsonObject> children = new List<JsonObject>();
            JsonObject current = null; string sortCode = "";
            foreach (var page in pages)
            {
                var data = new JsonObject();
                data.Add("id", page.Id);
                data.Add("viewType", page.ViewType);
                data.Add("text", page.Text);
                data.Add("width", page.Width);
                data.Add("icon", page.Icon);
                // The first page always becomes a top-level menu.
                if (current == null)
                {
                    current = data;
                    sortCode = page.SortCode;
                    menus.Add(data);
                    continue;
                }
                else if (sortCode.Length < page.SortCode.Length && page.SortCode.StartsWith(sortCode))
                {
                    children.Add(data);
                    continue;
                }
                else
                {
                    // Closes the current parent. ToArray copies the list, so the Clear call does
                    // not empty the array already attached to that parent.
                    current.Add("children", children.ToArray());
                    children.Clear();
                    menus.Add(data);
                    current = data;
                    sortCode = page.SortCode;
                }
            }
            // The last parent is never closed inside the loop, so its children are attached here;
            // when there are no pages, current stays null and an empty array is returned.
            if (current != null)
            {
                current.Add("children", children.ToArray());
            }
            return menus.ToArray();

        }

        #region IService

        /// <summary>
        /// This service gives no monitoring information.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
        #endregion
    }
}
