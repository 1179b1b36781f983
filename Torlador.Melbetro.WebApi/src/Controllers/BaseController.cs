/*
 * Gives derived controllers cache read and write helpers that pass every argument straight to the
 * matching static WebApplication cache methods.
 */
namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 基础控制器(所有业务控制器从此类型派生)
    /// </summary>
    public abstract partial class BaseController
    {
        /// <summary>
        /// Casting to T and the effect of remove are left to WebApplication.GetDataFromCache.
        /// </summary>
        protected T GetDataFromCache<T>(string channelName, string key, bool remove)
        {
            return WebApplication.GetDataFromCache<T>(channelName, key, remove);
        }

        /// <summary>
        /// When no description is given, an empty string is passed on.
        /// </summary>
        protected void PutDataToCache(string channelName, string key, object data, string description = "")
        {
            WebApplication.PutDataToCache(channelName, key, data, description);
        }
    }
}
