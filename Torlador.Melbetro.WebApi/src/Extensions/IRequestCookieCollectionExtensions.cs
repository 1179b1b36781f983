/*
 * Copies every request cookie into a JsonObject named "cookies", with one property per cookie name
 * holding its value.
 */
using Microsoft.AspNetCore.Http;

namespace Torlador.Melbetro.WebApi.Extensions
{
    /// <summary>
    /// RequestCookie扩展
    /// </summary>
    public static class IRequestCookieCollectionExtensions
    {

        /// <summary>
        /// 请求主机Cookie数据转为JSON格式
        /// </summary>
        /// <param name="cookies">Cookies集合数据</param>
        /// <returns>JsonObject</returns>
        public static Torlador.Melbetro.Core.JsonObject ToJson(this IRequestCookieCollection cookies)
        {
            Torlador.Melbetro.Core.JsonObject jo = new Torlador.Melbetro.Core.JsonObject("cookies");
            // An empty cookie collection yields an empty "cookies" object.
            foreach (var key in cookies.Keys)
            {
                jo.Set(key, cookies[key]);
            }
            return jo;
        }
    }
}
