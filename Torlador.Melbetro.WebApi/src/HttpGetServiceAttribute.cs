namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    ///Http Get服务属性
    /// </summary>
    public class HttpGetServiceAttribute : ApiServiceAttribute
    {
        /// <summary>
        ///构造
        ///</summary>
        ///<param name="des">方法简要描述</param>
        ///<param name="logStatus">API日志状态</param>
        ///<param name="checkToken">Token验证类型</param>
        ///<param name="authorization">浏览器授权验证类型</param>
        ///<param name="checkPermssion">API权限验证类型</param>
        public HttpGetServiceAttribute(string des, ApiLogStatus logStatus = ApiLogStatus.Enable, TokenCheckType checkToken = TokenCheckType.Default, AuthorizationCheckType authorization = AuthorizationCheckType.CheckAll, PermissionCheckType checkPermssion = PermissionCheckType.NotCheck)
            : base(HttpMethodType.GET, "", des, logStatus, checkToken, authorization, checkPermssion)
        {
        }

        /// <summary>
        ///构造
        ///</summary>
        ///<param name="template">服务路由模板</param>
        ///<param name="des">方法简要描述</param>
        ///<param name="logStatus">API日志状态</param>
        ///<param name="checkToken">Token验证类型</param>
        ///<param name="authorization">浏览器授权验证类型</param>
        ///<param name="checkPermssion">API权限验证类型</param>
        public HttpGetServiceAttribute(string template, string des, ApiLogStatus logStatus = ApiLogStatus.Enable, TokenCheckType checkToken = TokenCheckType.Default, AuthorizationCheckType authorization = AuthorizationCheckType.CheckAll, PermissionCheckType checkPermssion = PermissionCheckType.NotCheck)
            : base(HttpMethodType.GET, template, des, logStatus, checkToken, authorization, checkPermssion)
        {
        }
    }
}
