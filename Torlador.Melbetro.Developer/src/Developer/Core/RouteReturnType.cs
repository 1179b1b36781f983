namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// 路由(Route)返回方式
    /// </summary>
    public enum RouteReturnType
    {
        /// <summary>
        /// 返回写入会话并跳转的页面
        /// </summary>
        Redirect,
        /// <summary>
        /// 返回跳转地址(JSON)
        /// </summary>
        Json
    }
}
