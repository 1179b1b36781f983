/*
 * Keeps built model pages in the application's inner cache channel, keyed by "page" plus the page
 * number. GetPageFromCache reads through the cache: on a miss it asks IDevelopService for the
 * page, caches the page if one was found, and returns it. On a hit it returns the cached entry.
 * Put and remove build the same key from the page's own PageNO, so all three methods depend on
 * that shared prefix.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;

namespace Torlador.Melbetro.Developer.Services
{
    internal class ModelPageCacheService : BaseService, IModelPageCacheService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Request;

        public ModelPageCacheService() : base(false)
        {

        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return new MonitorInfo(this);
        }

        public void PutPageToCache(IModelPage modelPage)
        {
            // Only this path attaches a description to the cache entry. The read-through put in
            // GetPageFromCache adds none.
            WebApplication.PutDataToCache(WebApplication.Instance.ApplicationInnerCacheChannelName, "page" + modelPage.PageNO, modelPage, "来自Developer-ModelPage缓存");
        }

        public IModelPage GetPageFromCache(string pageNO)
        {
            if (!WebApplication.ContainsDataInCache(WebApplication.Instance.ApplicationInnerCacheChannelName, "page" + pageNO))
            {
                var modelPage = this.GetService<IDevelopService>().GetModelPage(pageNO);

                // This tests the loaded page, so a null page from the lookup
                // is not put into the cache.
                if (modelPage is not null)
                {
                    WebApplication.PutDataToCache(WebApplication.Instance.ApplicationInnerCacheChannelName, "page" + pageNO, modelPage);
                }

                // When no page exists, null is returned and nothing is cached, so every later call
                // for that number repeats the lookup.
                return modelPage;
            }

            // The cached entry is read back as the concrete ModelPage type, even though the put
            // methods accept any IModelPage.
            return WebApplication.GetDataFromCache<ModelPage>(WebApplication.Instance.ApplicationInnerCacheChannelName, "page" + pageNO);
        }

        public void RemovePageFromCache(IModelPage modelPage)
        {
            WebApplication.RemoveDataFromCache(WebApplication.Instance.ApplicationInnerCacheChannelName, "page" + modelPage.PageNO);
        }
    }
}
