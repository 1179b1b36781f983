/*
 * IService cache of IModelPage objects: get one by PageNO, put a page, remove a page.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    public interface IModelPageCacheService : IService
    {
        IModelPage GetPageFromCache(string pageNO);

        void PutPageToCache(IModelPage modelPage);
        void RemovePageFromCache(IModelPage modelPage);
    }
}
