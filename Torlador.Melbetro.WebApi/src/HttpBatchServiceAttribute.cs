namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// Http Batch服务属性
    /// </summary>
    public class HttpBatchServiceAttribute : ApiServiceAttribute
    {
        /// <summary>
        ///构造
        ///</summary>
        ///<param name="des">方法简要描述</param>
        ///<param name="logStatus">API日志状态</param>
        ///<param name="checkToken">Token验证类型</param>
        ///<param name="authorization">浏览器授权验证类型</param>
        ///<param name="checkPermssion">API权限验证类型</param>
        public HttpBatchServiceAttribute(string des, ApiLogStatus logStatus = ApiLogStatus.Enable, TokenCheckType checkToken = TokenCheckType.Default, AuthorizationCheckType authorization = AuthorizationCheckType.CheckAll, PermissionCheckType checkPermssion = PermissionCheckType.NotCheck)
            : base(HttpMethodType.BATCH, "", des, logStatus, checkToken, authorization, checkPermssion)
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
        public HttpBatchServiceAttribute(string template, string des, ApiLogStatus logStatus = ApiLogStatus.Enable, TokenCheckType checkToken = TokenCheckType.Default, AuthorizationCheckType authorization = AuthorizationCheckType.CheckAll, PermissionCheckType checkPermssion = PermissionCheckType.NotCheck)
            : base(HttpMethodType.BATCH, template, des, logStatus, checkToken, authorization, checkPermssion)
        {
        }
    }
}
