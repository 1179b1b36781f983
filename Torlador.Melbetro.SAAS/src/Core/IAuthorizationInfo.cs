namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 授权信息接口
    /// </summary>
    public interface IAuthorizationInfo
    {
        /// <summary>
        /// 授权码
        /// </summary>
        string Code { get; }
        /// <summary>
        /// 授权类型
        /// </summary>
        string Type { get; }
        /// <summary>
        /// 使用的接入终端
        /// </summary>
        string ClientId { get; }
    }
}
