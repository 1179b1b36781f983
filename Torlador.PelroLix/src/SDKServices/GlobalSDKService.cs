/*
 * Looks up members, merchants and merchant users, and resolves login data, by calling member and
 * merchant SDK clients found by name at run time. Each method resolves the client type through
 * GetClientType, throws if it is absent, and invokes a named method through InvokeSDKMethodAsync.
 * A non-null result is then copied into a local entity with CloneObject. Invocation failures are
 * logged and become null, except in GetMemberForLoginAsync, which returns a LoginDataResult
 * carrying the failure message. The lookup methods are virtual, so subclasses can replace them;
 * the two login methods are not.
 */
using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SDK;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using Torlador.PelroLix.UnionApp;
using System;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices;

public class GlobalSDKService : SDKBaseService, IGlobalSDKService, IService
{
    public override ServiceLifeScope LifeScope => default(ServiceLifeScope);

    public GlobalSDKService()
    {
    }

    /// <summary>
    /// Both keys are required and are sent as merchant key first, member key second.
    /// </summary>
    public virtual async Task<IMember> GetMemberAsync(string merchKey, string key)
    {
        if (string.IsNullOrEmpty(merchKey))
        {
            throw new ArgumentNullException("merchKey");
        }
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException("key");
        }
        string interfaceName = "Torlador.SDK.Global.MemberClient";
        string methodName = "GetMember";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, merchKey, key);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new MemberInfo());
    }

    /// <summary>
    /// Looks up a merchant by its own key alone.
    /// </summary>
    public virtual async Task<IMerchant> GetMerchantAsync(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException("key");
        }
        string interfaceName = "Torlador.SDK.Global.MerchantClient";
        string methodName = "GetMerchant";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, key);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new MerchantInfo());
    }

    /// <summary>
    /// Sends only app.AppId, to GetMerchantByUnionApp. A null app throws here, but the AppId value
    /// itself is passed through unchecked.
    /// </summary>
    public virtual async Task<IMerchant> GetMerchantAsync(IUnionApp app)
    {
        if (app == null)
        {
            throw new ArgumentNullException("app");
        }
        string interfaceName = "Torlador.SDK.Global.MerchantClient";
        string methodName = "GetMerchantByUnionApp";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, app.AppId);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new MerchantInfo());
    }

    /// <summary>
    /// Same key order as GetMemberAsync, but the call goes to the merchant client and the result is
    /// cloned into MerchantUserInfo.
    /// </summary>
    public virtual async Task<IMerchantUser> GetMerchantUserAsync(string merchKey, string key)
    {
        if (string.IsNullOrEmpty(merchKey))
        {
            throw new ArgumentNullException("merchKey");
        }
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException("key");
        }
        string interfaceName = "Torlador.SDK.Global.MerchantClient";
        string methodName = "GetMerchantUser";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, merchKey, key);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new MerchantUserInfo());
    }

    /// <summary>
    /// None of the four arguments is validated here, so null or empty values reach the SDK. On
    /// failure the caller gets a LoginDataResult with Success false and the SDK message. A
    /// successful call with no result still returns null, so callers must check for both.
    /// </summary>
    public async Task<LoginDataResult> GetMemberForLoginAsync(string unionAppId, string openId, string once, string state)
    {
        string interfaceName = "Torlador.SDK.Global.MemberClient";
        string methodName = "GetMemberForLogin";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, unionAppId, openId, once, state);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return new LoginDataResult
            {
                Success = false,
                Message = result.Message
            };
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new LoginDataResult());
    }

    /// <summary>
    /// Uses the same call shape as GetMemberForLoginAsync, but against the merchant client. A
    /// failed invocation returns null rather than a failed LoginDataResult.
    /// </summary>
    public async Task<LoginDataResult> GetMerchantUserForLoginAsync(string unionAppId, string openId, string once, string state)
    {
        string interfaceName = "Torlador.SDK.Global.MerchantClient";
        string methodName = "GetMerchantUserForLogin";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, unionAppId, openId, once, state);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new LoginDataResult());
    }
}
