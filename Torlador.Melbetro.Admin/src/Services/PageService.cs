/*
 * Provides page persistence as an app-domain-scoped service whose database session comes from the
 * plug-in built in Config. AddPageButton upserts a button. It looks up an existing row by name and
 * page, fills or overwrites its fields, marks it created or modified, and saves it.
 */
using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.BizModel;
using System;

namespace Torlador.Melbetro.Admin.Services
{
    partial class PageService : BizBaseService, IPageService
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
        public PageService() : base(false) { }

        public PageButton AddPageButton(Page page, string name, string text, string desc = "", bool enable = true)
        {
            // The lookup key is button name plus page id. The same name on two pages gives two
            // rows, and a second call with the same key updates the row rather than duplicating
            // it.
            var btn = GetObject<PageButton>(obj => obj.Name == name && obj.PageId == page.Id);
            if (btn == null)
            {

                btn = new PageButton()
                {
                    PageId = page.Id,
                    Name = name,
                    Text = text,
                    Enable = enable,
                    Description = desc
                };
                btn.SetState(ObjectStateType.Create);
            }
            else
            {
                btn.PageId = page.Id;
                btn.Name = name;
                btn.Text = text;
                btn.Enable = enable;
                btn.Description = desc;
                // Every field is overwritten, so omitted optional arguments reset Description to
                // empty and Enable to true on an existing button.
                btn.SetState(ObjectStateType.Modify);
            }
            return SaveObject(btn);
        }
    }
}
