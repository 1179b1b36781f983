using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.UnionApp
{
    /// <summary>
    /// Union应用接口授权表
    /// </summary>
    public interface IUnionAppApiAuth
    {
        /// <summary>
        /// 缓存版本
        /// </summary>
        long LastUpdateTime { get; set; }

        /// <summary>
        /// Union应用标识（对外AppId）
        /// </summary>
        string UnionAppId { set; get; }

        /// <summary>
        /// Host标识
        /// </summary>
        string HostAddress { set; get; }

        /// <summary>
        /// 控制器名称
        /// </summary>
        string ControllerName { set; get; }

        /// <summary>
        /// 请求路径
        /// </summary>
        string UrlPattern { set; get; }

        /// <summary>
        /// 授权请求IP
        /// </summary>
        string FromIp { set; get; }
    }
}
