/*
 * Calls an admin SDK client type to check a union app authorization code and to fetch an admin
 * user by key. Both methods resolve the client type by name and call the SDK method. On failure
 * they log ResultCode.SDKClientInvokeMethodReturnFailed with the client type, the method name,
 * this service's type and the SDK's message, then return null. Successful results are cloned into
 * a UnionAppInfo or an AdminUserInfo.
 */
using System;
using System.Threading.Tasks;
using System.Text.Json;
using Melbetro=Torlador.Melbetro;
using MelbetroCore=Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.PelroLix;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 管理应用任务SDK
    /// </summary>
    public class MissionSDKService : SDKBaseService, IMissionSDKService
    {
        #region Constructors
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MissionSDKService()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 获取服务生命周期方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope
        {
            // One instance serves every caller; the methods keep no state between calls, so
            // sharing it does not mix requests.
            get
            {                //实现 Melbetro.Core.IService 接口时生效
                //指定服务的生命周期处理方式
                //Singleton:服务被创建后，对全局有效，内存保持服务实例，默认方式
                //RequestLifetime:服务从创建到Http请求完成，此作用域在http请求完成后释放
                return Melbetro.Core.ServiceLifeScope.Singleton;
            }
        }
        #endregion

        /// <summary>
        /// 校验联合应用授权
        /// </summary>
        public virtual IClientApp CheckUnionAppAuthorization(IAuthorizationInfo auth)
        {
            string sdkClientTypeName = "Torlador.SDK.Admin.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            if (auth == null)
            {
                throw new ArgumentNullException("auth");
            }

            if (string.IsNullOrEmpty(auth.Code))
            {
                throw new ArgumentNullException("Code");
            }

            // Along with the code, the SDK receives this service's runtime type name, so a
            // subclass sends its own name instead of MissionSDKService's.
            var result = this.InvokeSDKMethod<object>(sdkClientType, "CheckUnionAppAuthorization", auth.Code, this.GetType().FullName);
            if (!result.Success)
            {
                // Single quotes in the SDK's message are doubled before logging, so a message a'b
                // is logged as a''b; GetAdminUserAsync logs its message unchanged.
                this.LogError(ResultCode.SDKClientInvokeMethodReturnFailed, sdkClientType.FullName, "CheckUnionAppAuthorization", this.GetType().FullName, result.Message.Replace("'", "''"));
                return null;
            }

            var adminUser = this.CloneObject(result.Result, new UnionAppInfo() as IClientApp);

            return adminUser;
        }

        /// <summary>
        /// 获取后台账户信息
        /// </summary>
        public virtual async Task<IAdminUser> GetAdminUserAsync(string key)
        {
            // Here the key is checked before the client type is looked up, the reverse of the
            // order in CheckUnionAppAuthorization.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            string sdkClientTypeName = "Torlador.SDK.Admin.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            var result = await this.InvokeSDKMethodAsync<object>(sdkClientType, "GetAdminUser", key);
            if (!result.Success)
            {
                this.LogError(ResultCode.SDKClientInvokeMethodReturnFailed, sdkClientType.FullName, "GetAdminUser", this.GetType().FullName, result.Message);
                return null;
            }

            return this.CloneObject(result.Result, new AdminUserInfo() as IAdminUser);
        }
    }
}
