/*
 * Looks up an admin user by key through an SDK client type that is found by name at run time. It
 * calls the client method named after this one without "Async" and copies the returned object into
 * a new AdminUserInfo. An empty key or an unregistered client type throws, while a failed
 * invocation is logged and yields null. The service is registered as a singleton.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices
{
    public class AdminSDKService : SDKBaseService, IAdminSDKService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 查询指定的关键字的管理员
        /// </summary>
        /// <param name="key">管理员用户名，关键字等</param>
        /// <returns></returns>
        public virtual async Task<IAdminUser?> GetAdminUserAsync(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            //客户端类型名称
            string clientTypeName = "Torlador.SDK.Admin.Client";
            //获取客户端类型
            Type? clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            //执行SDK客户端方法
            var executedResult = await InvokeSDKMethodAsync<object>(clientType, nameof(GetAdminUserAsync).Replace("Async", string.Empty), new object[] { key });
            if (!executedResult.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed,
                    clientType.FullName,
                    nameof(GetAdminUserAsync).Replace("Async", string.Empty),
                    GetType().FullName!,
                    executedResult.Message);
                // A failure is reported by returning null rather than throwing, so callers must
                // handle a missing admin user.
                return null;
            }
            return CloneObject(executedResult.Result, (IAdminUser)new AdminUserInfo());


        }


        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
