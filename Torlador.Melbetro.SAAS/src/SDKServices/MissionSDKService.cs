/*
 * Calls an admin SDK client through reflection to check a union app's authorization code and to
 * fetch an admin user, mapping each result into a local entity. When a call reports failure, it is
 * logged with ResultCode.SDKClientInvokeMethodReturnFailed along with the client, method and
 * service type names, and the method returns null.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using System.Web;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;

using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    ///     云任务服务
    /// </summary>
    public class MissionSDKService : SDKBaseService, IMissionSDKService
    {
        /// <summary>
        ///     声明服务生命周期范围
        /// </summary>
        /// <returns></returns>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        ///     验证合作程序授权码并返回合作程序信息
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public virtual IUnionApp CheckUnionAppAuthorization(IAuthorizationInfo auth)
        {
            // The client type is resolved before auth is checked, so an unregistered client throws
            // even when auth is null.
            var clientType = "Torlador.SDK.Admin.Client";
            var ClientType = GetClientType(clientType);
            if (ClientType == null)
            {
                throw new Exception("客户端类型" + clientType + "未注册");
            }
            if (auth == null)
            {
                throw new ArgumentNullException(nameof(auth));
            }
            // The exception names the Code property rather than the auth parameter.
            if (string.IsNullOrEmpty(auth.Code))
            {
                throw new ArgumentNullException("Code");
            }
            // Besides the code, the SDK receives the full name of the running service type, so a
            // subclass sends its own name.
            var re = this.InvokeSDKMethod<object>(ClientType, "CheckUnionAppAuthorization", new object[] { auth.Code, this.GetType().FullName });
            if (!re.Success)
            {
                // Single quotes in the SDK message are doubled before logging, for example it's
                // becomes it''s; GetAdminUserAsync logs its message without this step.
                this.LogError(ResultCode.SDKClientInvokeMethodReturnFailed, ClientType.FullName, "CheckUnionAppAuthorization", this.GetType().FullName, re.Message.Replace("'", "''"));
                return null;
            }

            // A successful Result goes straight to CloneObject with a new UnionAppInfo, without a
            // separate null check.
            return this.CloneObject<IUnionApp>(re.Result, new Entities.UnionAppInfo());

        }

        /// <summary>
        ///     返回管理员
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual async Task<IAdminUser> GetAdminUserAsync( string key)
        {
            // Here the key is checked before the client lookup, the reverse of the order in
            // CheckUnionAppAuthorization.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            var clientTypeName = "Torlador.SDK.Admin.Client";
            var clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            var re = await this.InvokeSDKMethodAsync<object>(clientType, "GetAdminUser", new object[] { key });
            if (!re.Success)
            {
                this.LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, "GetAdminUser", this.GetType().FullName, re.Message);
                return null;
            }
            return this.CloneObject<IAdminUser>(re.Result, new Entities.AdminUserInfo());
        }
    }

}
