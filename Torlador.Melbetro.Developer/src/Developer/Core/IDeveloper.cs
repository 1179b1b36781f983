namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// 开发者信息接口
    /// </summary>
    public interface IDeveloper
    {
        /// <summary>
        /// 用户的主键
        /// </summary>
        string UserId { get; }

        /// <summary>
        /// 用户名
        /// </summary>
        string UserName { get; }
    }
}
