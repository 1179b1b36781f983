/*
 * Serves cached API responses before an action runs. For actions carrying the response cache
 * attribute, it asks the container's API cache service for data matching the request and cache
 * channel. On a hit it sets the result, which short-circuits the action; nothing is done after
 * execution.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class ResourceFilter : IResourceFilter
    {
        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            #region 接口启用缓存
            ResponeCacheAttribute cache = context.HttpContext.GetActionMethodAttribute<ResponeCacheAttribute>();
            if (cache == null) return;

            if (cache != null)
            {
                var svr = ServicesContainer.GetService<IApiCacheService>();
                if (svr == null) return;
                if (svr != null)//读取缓存
                {
                    // Null means a cache miss, and the pipeline continues on to the action.
                    var response = svr.GetCacheData(context.HttpContext.Request, cache.CacheChannelName);
                    //存在缓存
                    if (response != null)
                        context.Result = new ObjectResult(response);
                }
            }
            #endregion
        }

        public void OnResourceExecuted(ResourceExecutedContext context)
        {

        }
    }
}
