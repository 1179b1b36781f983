/*
 * Handles roles and menu permissions, reading its database session from the Config plug-in.
 * AddRole upserts a role keyed by name and organisation id. GetMenuList turns the enabled menus a
 * role has page permissions on into a two-level JSON tree. A subquery picks the role's page
 * permission ids, the menu view is filtered by them and sorted by SortIndex, and the sorted rows
 * are folded into parents with children by code prefix.
 */
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Extensions;
using System;
using System.Collections.Generic;
using System.Data;

namespace Torlador.Melbetro.Admin.Services
{
    partial class PermService : BizBaseService, IPermService
    {
        public override ServiceLifeScope LifeScope
        {
            get { return ServiceLifeScope.AppDomain; }
        }

        protected override IDBSession DbSession
        {
            get
            {
                return Config.GetConfig().DbSession;
            }
        }
        public PermService() : base(false) { }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public Role AddRole(string name, string desc = "", bool enable = true, long orgId = 0)
        {
            // The same name under different organisation ids gives separate roles. Repeating the
            // call with the same key modifies the existing role.
            var role = GetObject<Role>(obj => obj.Name == name && obj.OrgId == orgId);
            if (role == null)
            {

                role = new Role()
                {
                    Name = name,
                    Description = desc,
                    Enable = enable,
                    OrgId = orgId
                };
                role.SetState(ObjectStateType.Create);
            }
            else
            {
                role.Name = name;
                role.Description = desc;
                role.Enable = enable;
                role.OrgId = orgId;
                role.SetState(ObjectStateType.Modify);
            }
            return SaveObject(role);
        }

        public JsonObject[] GetMenuList(Models.Role role)
        {
            List<JsonObject> menuList = new List<JsonObject>();

            // Builds, without running it, a subquery of PermId values for this role's page
            // permissions. It serves as the source of the WhereIn below.
            var rolePerms = MyType.GetDBOperator<RolePerms>(DbSession, "", null, true)
                .Select(obj => obj.PermId)
                .Where(obj => obj.RoleId == role.Id && obj.PermType == PermType.Page)
                .View("A");

            // Selects menus whose Key is among those permission ids and that are enabled, ordered
            // by SortIndex. The loop below relies on this order placing each parent directly
            // before its children.
            var menus = ((IDBOperator)MyType.GetDBOperator<MenuView>(DbSession, "", null, true)
                .Select()
                .WhereIn(obj => obj.Key, rolePerms)
                .Where(obj => obj.Enable == true)
                .OrderBy(obj => obj.SortIndex, SortType.ASC))
                .Execute<DataTable>(null)
                .ToBizObjects<MenuView>(true);


            List<JsonObject> menuList2 = new List<JsonObject>();
            JsonObject? parent = null;
            var pCode = "";
            foreach (var menu in menus)
            {
                JsonObject item = new JsonObject();
                item.Add("id", menu.Id);
                item.Add("viewType", menu.PageClassName);
                item.Add("text", menu.Text);
                item.Add("width", menu.Width);
                item.Add("icon", menu.Icon);

                if (parent == null)
                {
                    parent = item;
                    pCode = menu.Code;
                    menuList.Add(item);
                }
                else
                {
                    // A row becomes a child only if its code is longer than the parent's and
                    // starts with it. For example, parent "01" takes "0101" and "0102", then "02"
                    // closes "01" with those two children and becomes the new parent. A deeper
                    // code such as "010101" also lands flat in the parent's children.
                    if (pCode.Length < menu.Code.Length && menu.Code.StartsWith(pCode))
                    {
                        menuList2.Add(item);
                    }
                    else
                    {
                        // The children are copied to an array before the list is cleared, so the
                        // closed parent keeps them.
                        parent.Add("children", menuList2.ToArray());
                        menuList2.Clear();

                        menuList.Add(item);
                        parent = item;
                        pCode = menu.Code;
                    }
                }
            }

            // Closes the last parent, so every top-level item gets a children entry, empty if it
            // has none. With no menus the result is an empty array.
            if (parent != null)
            {
                parent.Add("children", menuList2.ToArray());
            }

            return menuList.ToArray();
        }
    }
}
