using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Admin.Services
{
    /// <summary>
    /// 页面配置：页面通用配置、按钮、表单字段、表格列、查询字段
    /// </summary>
    partial class PageService
    {
        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        /// <summary>
        /// 页面还没有通用配置时建立一条
        /// </summary>
        public void InitialPageConfig(Page page)
        {
            if (GetPageConfig(page) == null)
            {
                var config = new PageConfig() { PageId = page.Id };
                config.SetState(ObjectStateType.Create);
                SaveObject(config);
            }
        }

        public PageConfig GetPageConfig(Page page)
        {
            return GetObject<PageConfig>(obj => obj.PageId == page.Id);
        }

        /// <summary>
        /// 页面及其全部配置（JSON）：page、config、buttons、fields、columns、searchColumns
        /// </summary>
        public string GetPageAllConfig(Page page)
        {
            var json = new JsonObject();
            json.Add("page", page);
            json.Add("config", GetPageConfig(page));
            json.Add("buttons", GetObjects<PageButton>(obj => obj.PageId == page.Id));
            json.Add("fields", GetObjects<PageFormField>(obj => obj.PageId == page.Id));
            json.Add("columns", GetObjects<PageGridColumn>(obj => obj.PageId == page.Id));
            json.Add("searchColumns", GetObjects<PageSearchColumn>(obj => obj.PageId == page.Id));
            return json.ToString();
        }

        /// <summary>
        /// 页面的定义代码：页面保存的配置数据（JSON或HTML）
        /// </summary>
        public string GetPageDefineCode(Page page)
        {
            return page.ConfigJson;
        }

        public void DeleteAllConfig(Page page)
        {
            DeleteObjects<PageConfig>(obj => obj.PageId == page.Id, 0);
            DeleteObjects<PageButton>(obj => obj.PageId == page.Id, 0);
            DeleteObjects<PageFormField>(obj => obj.PageId == page.Id, 0);
            DeleteObjects<PageGridColumn>(obj => obj.PageId == page.Id, 0);
            DeleteObjects<PageSearchColumn>(obj => obj.PageId == page.Id, 0);
        }
    }
}
