using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// API描述
    /// </summary>
    [Serializable]
    public class ApiDescription : IApiDescription
    {
        /// <summary>
        /// 服务全名 {控制器类型名}.{方法名}
        /// </summary>
        public string FullName { get { return this.ControllerTypeName + "." + this.MethodName; } }

        /// <summary>
        /// 服务名 {组名}.{服务名}
        /// </summary>
        public string Name { get { return (string.IsNullOrEmpty(this.Group) ? "" : this.Group + ".") + this.MethodName; } }

        /// <summary>
        /// 控制器类型名称
        /// </summary>
        public string ControllerTypeName { get; set; }

        /// <summary>
        /// 声明控制器类型名称
        /// </summary>
        public string DeclaringTypeName { get; set; }

        /// <summary>
        /// 方法名称
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// 方法路由模板
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// websocket服务
        /// </summary>
        public bool IsWebSocket { get; set; }

        /// <summary>
        /// 服务优先级
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// 服务分组名称
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// API网关路径
        /// </summary>
        public string GatewayPath { get; set; }

        /// <summary>
        /// 服务URL
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 请求方式
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// 内容类型
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Token验证类型
        /// </summary>
        public TokenCheckType CheckToken { get; set; }

        /// <summary>
        /// 应用授权验证
        /// </summary>
        public AuthorizationCheckType CheckAuthorization { get; set; }

        /// <summary>
        /// API权限
        /// </summary>
        public PermissionCheckType CheckPermission { get; set; }

        /// <summary>
        /// API访问级别
        /// </summary>
        public ApiAccessLevel AccessLevel { get; set; }

        /// <summary>
        /// API日志状态
        /// </summary>
        public ApiLogStatus LogStatus { get; set; }

        /// <summary>
        /// 是否使用异步方法验证
        /// </summary>
        public bool IsAsync { get; set; }

        /// <summary>
        /// 是否暂停服务
        /// </summary>
        public bool IsBlock { get; set; }

        /// <summary>
        /// 暂停服务原因
        /// </summary>
        public string BlockMsg { get; set; }

        /// <summary>
        /// 请求值加密算法
        /// </summary>
        public JsonObject RequestEncrypted { get; set; }

        /// <summary>
        /// 响应值加密算法
        /// </summary>
        public JsonObject ResponeEncrypted { get; set; }

        /// <summary>
        /// <see cref="IArgumentRule"/>参数
        /// </summary>
        public IArgumentRule[] PramaRuleList { get; set; }
    }
}
