using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 检查码
    /// </summary>
    public enum UserPermissionCheckResult
    {
        /// <summary>
        /// 拒绝访问
        /// </summary>
        [TextAttribute("拒绝访问")]
        Denied = 0,

        /// <summary>
        /// 允许访问
        /// </summary>
        [TextAttribute("允许访问")]
        Allowed = 1
    }
}
