using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Action;

namespace Torlador.Melbetro.WebApi.Action
{
    /// <summary>
    /// Api描述接口
    /// </summary>
    public interface IApiDescription : IApiService
    {
        /// <summary>
        /// Marks WebSocket endpoints, which may be handled apart from normal HTTP calls.
        /// </summary>
        bool IsWebSocket { get; }

        /// <summary>
        /// Sort position among API descriptions.
        /// </summary>
        int Order { get; }
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 组，类名称
        /// </summary>
        string Group { get; }
        /// <summary>
        /// 网关路径
        /// </summary>
        string GatewayPath { get; }
        /// <summary>
        /// 接口类型,是否客户端、管理端、OpenApi
        /// </summary>
        ApiAccessLevel AccessLevel { get; }
        /// <summary>
        /// api全名，类全名加方法名
        /// </summary>
        string FullName { get; }
        /// <summary>
        /// 类名称
        /// </summary>
        string ControllerTypeName { get; set; }
        /// <summary>
        /// 声明的方法类名
        /// </summary>
        string DeclaringTypeName { get; }
        /// <summary>
        /// 方法名
        /// </summary>
        string MethodName { get; }
        /// <summary>
        /// Url
        /// </summary>
        string Url { get; }
        /// <summary>
        /// ContentType
        /// </summary>
        string ContentType { get; }
        /// <summary>
        /// 请求数据是否加密
        /// </summary>
        JsonObject RequestEncrypted { get; }
        /// <summary>
        /// 响应数据是否加密
        /// </summary>
        JsonObject ResponeEncrypted { get; }
    }
}
