/*
 * Contract for storing and reading a response result keyed by an HTTP request, with minutes
 * defaulting to 30 and an optional channel name.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Action;

/// <summary>
/// Api缓存服务
/// </summary>
public interface IApiCacheService : IService
{
    /// <summary>
    /// 缓存通道名称
    /// </summary>
    string CacheChannelName { get; }

    void PutCacheData(HttpRequest request, IResponseResult responseData, int minutes = 30, string cacheChannelName = "");

    IResponseResult? GetCacheData(HttpRequest request, string cacheChannelName = "");
}
