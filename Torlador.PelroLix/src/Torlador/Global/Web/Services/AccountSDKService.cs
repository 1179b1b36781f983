/*
 * Creates an account for a WeChat user code and action by calling NewAccountForWechat on the
 * "Torlador.SDK.Account.Client" type, which is found by name at run time. Both arguments must be
 * non-empty, and an unregistered client type throws. A failed invocation is logged and returns
 * null, and so does a successful call with a null result. Otherwise the result is copied into a
 * new NewAccountRespone.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Core.Entities;
using Torlador.PelroLix.SDKServices;

namespace Torlador.Global.Web.Services
{
    public class AccountSDKService : SDKBaseService, IAccountSDKService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public AccountSDKService() : base()
        {
        }

        public async Task<NewAccountRespone> NewAccountForWechatAsync(string userCode,string actionType)
        {
            if (string.IsNullOrEmpty(userCode))
            {
                throw new ArgumentNullException("userCode");
            }
            if (string.IsNullOrEmpty(actionType))
            {
                throw new ArgumentNullException("actionType");
            }
            //客户端类型名称
            string clientTypeName = "Torlador.SDK.Account.Client";
            // This fixed name must match the client method exactly; it is used both for the
            // invocation and in the failure log.
            string methodName = "NewAccountForWechat";
            //获取客户端类型
            Type? clientType = GetClientType(clientTypeName);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientTypeName + "未注册");
            }
            //执行SDK客户端方法
            var executedResult = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { userCode ,actionType});
            if (!executedResult.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed,
                    clientType.FullName,
                    methodName,
                    GetType().FullName!,
                    executedResult.Message);
                return null;
            }
            if (executedResult.Result == null)
            {
                return null;
            }
            var result = CloneObject(executedResult.Result, new NewAccountRespone());
            return result;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
