/*
 * Carries the outcome of an authorization check as a read-only pair: a success flag and an untyped
 * payload. Both are fixed by the constructor.
 */
namespace Torlador.Melbetro.WebApi.Security
{
    /// <summary>
    /// 授权检查结果
    /// </summary>
    public class AuthorizationCheckResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; private set; }
        /// <summary>
        /// 授权NonceStr
        /// </summary>
        public object ResultData { get; private set; }

        public AuthorizationCheckResult(bool success, object data)
        {
            this.Success = success;
            this.ResultData = data;
        }
    }
}
