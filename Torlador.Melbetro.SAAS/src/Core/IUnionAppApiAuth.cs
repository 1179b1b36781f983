/*
 * Holds one API access entry for an open app, found by UnionAppId, with host, controller, URL
 * pattern and source IP; every property is settable.
 */
namespace Torlador.Melbetro.SAAS.Core
{
    public interface IUnionAppApiAuth
    {
        /// <summary>
        /// 上次更新时间
        /// </summary>
        long LastUpdateTime { get; set; }
        /// <summary>
        /// UnionAppKey
        /// </summary>
        string UnionAppId { get; set; }
        string HostAddress { get; set; }
        string ControllerName { get; set; }
        string UrlPattern { get; set; }
        string FromIp { get; set; }
    }
}
