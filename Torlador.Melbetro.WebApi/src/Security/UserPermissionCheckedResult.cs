/*
 * Holds a user permission check outcome as a read-only success flag plus an untyped payload. Both
 * are assigned only by the constructor.
 */
namespace Torlador.Melbetro.WebApi.Security
{
    public class UserPermissionCheckedResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; private set; }
        /// <summary>
        /// 授权NonceStr
        /// </summary>
        public object ResultData { get; private set; }

        public UserPermissionCheckedResult(bool success, object data)
        {
            this.Success = success;
            this.ResultData = data;
        }
    }
}
