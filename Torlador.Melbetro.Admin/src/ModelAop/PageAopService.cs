using Torlador.Melbetro.Admin.Core;
using Torlador.Melbetro.Admin.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.Core;

namespace Torlador.Melbetro.Admin.ModelAop
{
    /// <summary>
    /// UI页面的AOP：页面新建后建立页面通用配置，页面删除后删除页面的全部配置
    /// </summary>
    class PageAopService : ModelAopService<Page>
    {
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public override void OnInserted(IDataOwner owner, Page obj)
        {
            GetService<IPageService>().InitialPageConfig(obj);
        }

        public override void OnDeleted(IDataOwner owner, Page obj)
        {
            GetService<IPageService>().DeleteAllConfig(obj);
        }
    }
}
