using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.ORM.AOP;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.Developer.ModelAop
{
    /// <summary>
    /// Model页面的AOP：页面保存或删除后更新页面缓存（BizController按页面编号从缓存读取页面）
    /// </summary>
    class PageAopService : ModelAopService<ModelPage>
    {
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public override void OnInserted(IDataOwner owner, ModelPage obj)
        {
            GetService<IModelPageCacheService>().PutPageToCache(obj);
        }

        public override void OnUpdated(IDataOwner owner, ModelPage obj)
        {
            GetService<IModelPageCacheService>().PutPageToCache(obj);
        }

        public override void OnDeleted(IDataOwner owner, ModelPage obj)
        {
            GetService<IModelPageCacheService>().RemovePageFromCache(obj);
        }
    }
}
