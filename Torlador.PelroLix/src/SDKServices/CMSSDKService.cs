/*
 * Fetches share settings from a share client that is resolved by name and invoked by method name
 * through the SDKBaseService helpers. Both methods require a non-empty access token and throw if
 * the client type is not registered. When the invocation fails, they log the failure and return
 * null. Results are copied from the untyped SDK objects into ShareSettingsInfo instances with
 * CloneObject.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SDK;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices;

public class CMSSDKService : SDKBaseService, ICMSShareSDKService, ICMSInvitationSDKService
{
    public override ServiceLifeScope LifeScope => default(ServiceLifeScope);

    public CMSSDKService()
    {
    }

    /// <summary>
    /// A null result and a logged failure both come back as null.
    /// </summary>
    public async Task<IShareSettings> GetShareAsync(string accessToken)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            throw new ArgumentNullException("accessToken");
        }
        string interfaceName = "Torlador.SDK.Global.ShareClient";
        string methodName = "GetShare";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, accessToken);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result == null)
        {
            return null;
        }
        return CloneObject(result.Result, new ShareSettingsInfo());
    }

    /// <summary>
    /// pageSize is forwarded without a range check.
    /// </summary>
    public async Task<IShareSettings[]> GetRecommendShareListAsync(string accessToken, int pageSize)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            throw new ArgumentNullException("accessToken");
        }
        string interfaceName = "Torlador.SDK.Global.ShareClient";
        string methodName = "GetRecommendShareList";
        Type clientType = GetClientType(interfaceName);
        if (clientType == null)
        {
            throw new Exception("客户端类型" + interfaceName + "未注册");
        }
        SDKMethodExecutedResult<object> result = await InvokeSDKMethodAsync<object>(clientType, methodName, accessToken, pageSize);
        if (!result.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, result.Message);
            return null;
        }
        if (result.Result != null)
        {
            // The result is cast to object[], so the SDK must return an object array. Each element
            // is cloned into its own ShareSettingsInfo, so a three-element array yields three
            // IShareSettings in the same order.
            return ((object[])result.Result).Select((object p) => CloneObject<IShareSettings>(p, new ShareSettingsInfo())).ToArray();
        }
        return null;
    }
}
