/*
 * Base attribute for API action methods. It is an ASP.NET Core HttpMethodAttribute built from one
 * HttpMethodType name and a route template, and it also carries the check and logging settings
 * read through IApiActionService. One constructor makes an active service with a chosen permission
 * check. The other makes a blocked service with a reason and with permission checking off. The
 * Is-methods turn the stored check types into yes/no decisions, and only the token check consults
 * the controller's access level.
 */
using Torlador.Melbetro.WebApi.Action;
using Microsoft.AspNetCore.Mvc.Routing;
using System;
using System.Linq;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// API服务属性
    /// </summary>
    public abstract class ApiServiceAttribute : HttpMethodAttribute, IApiActionService
    {
        /// <summary>
        /// 是否WebSocket服务
        /// </summary>
        public bool IsWebSocket { get; protected set; }
        /// <summary>
        ///构造
        /// </summary>
        /// <param name="method">方法</param>
        /// <param name="template">服务路由模板</param>
        /// <param name="des">方法简要描述</param>
        /// <param name="logStatus">API日志状态</param>
        /// <param name="checkToken">API令牌检查类型</param>
        /// <param name="authorization">浏览器授权验证类型</param>
        /// <param name="checkPermssion">API权限验证类型</param>
        public ApiServiceAttribute(HttpMethodType method, string template, string des, ApiLogStatus logStatus = ApiLogStatus.Enable, TokenCheckType checkToken = TokenCheckType.Default, AuthorizationCheckType authorization = AuthorizationCheckType.CheckAll, PermissionCheckType checkPermssion = PermissionCheckType.NotCheck)
            : base(new string[1] { method.ToString() }, template)
        {
            this.Description = des;
            this.CheckToken = checkToken;
            this.LogStatus = logStatus;
            this.CheckPermission = checkPermssion;
            this.CheckAuthorization = authorization;
            // An attribute built by this constructor is never blocked, and its block reason is an
            // empty string rather than null.
            this.IsBlock = false;
            this.BlockMsg = "";
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="method"></param>
        /// <param name="template"></param>
        /// <param name="des"></param>
        /// <param name="blockMsg"></param>
        /// <param name="logStatus"></param>
        /// <param name="checkToken"></param>
        /// <param name="authorization"></param>
        public ApiServiceAttribute(HttpMethodType method, string template, string des, string blockMsg, ApiLogStatus logStatus = ApiLogStatus.Enable, TokenCheckType checkToken = TokenCheckType.Default, AuthorizationCheckType authorization = AuthorizationCheckType.CheckAll)
            : base(new string[1] { method.ToString() }, template)
        {
            this.Description = des;
            this.CheckToken = checkToken;
            this.CheckPermission = PermissionCheckType.NotCheck;
            this.CheckAuthorization = authorization;
            this.LogStatus = logStatus;
            // This overload always marks the service as blocked and sets the permission check to
            // NotCheck whatever the caller wants; blockMsg is stored as given.
            this.IsBlock = true;
            this.BlockMsg = blockMsg;
        }

        /// <summary>
        /// 所有支持请求方式
        /// </summary>
        public string AllMethods
        {
            get
            {
                // The constructors pass a one-element array, so this normally yields a single name
                // such as "GET"; it joins names with commas only when HttpMethods holds more than
                // one.
                return string.Join(',', HttpMethods);
            }
        }

        /// <summary>
        /// 请求方式
        /// </summary>
        public string Method
        {
            get
            {
                // Returns the first method name, or an empty string when there is none.
                if (HttpMethods.Count() > 0)
                    return HttpMethods.First();
                else
                    return "";
            }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Token验证类型
        /// </summary>
        public TokenCheckType CheckToken { get; private set; }

        /// <summary>
        /// 应用授权验证
        /// </summary>
        public AuthorizationCheckType CheckAuthorization { get; private set; }

        /// <summary>
        /// API权限
        /// </summary>
        public PermissionCheckType CheckPermission { get; private set; }

        /// <summary>
        /// API日志状态
        /// </summary>
        public ApiLogStatus LogStatus { get; private set; }

        /// <summary>
        /// 是暂停服务
        /// </summary>
        public bool IsBlock { get; private set; }

        /// <summary>
        /// 暂停服务原因
        /// </summary>
        public string BlockMsg { get; private set; }

        /// <summary>
        /// Default follows the controller: Public and OpenApi controllers need no token, and every
        /// other access level does. NotCheck never checks, and every other TokenCheckType value
        /// always checks. Example: Default on a Public controller gives false, and on any other
        /// level gives true.
        /// </summary>
        public bool IsCheckToken(IControllerSetting controller)
        {
            switch (this.CheckToken)
            {
                case TokenCheckType.Default:
                    return !(controller.AccessLevel == ApiAccessLevel.Public || controller.AccessLevel == ApiAccessLevel.OpenApi);
                case TokenCheckType.NotCheck:
                    return false;
                default:
                    return true;

            }
        }

        /// <summary>
        /// 是否检查应用
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public bool IsCheckAppAuthorization(IControllerSetting controller)
        {
            // Only NotCheck turns the application check off; the controller argument plays no part
            // in the result.
            if (this.CheckAuthorization == AuthorizationCheckType.NotCheck)
                return false;

            return true;
        }

        /// <summary>
        ///  是否检查API
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public bool IsCheckApiAuthorization(IControllerSetting controller)
        {
            // Same rule as IsCheckAppAuthorization: every value other than NotCheck returns true,
            // including CheckAll, whatever the controller.
            if (this.CheckAuthorization == AuthorizationCheckType.NotCheck)
                return false;

            return true;
        }
    }
}
