using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SDK;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices;

/// <summary>
/// Resolves the share client by name and maps its results to ShareSettingsInfo; invocation failures
/// are logged and return null.
/// </summary>
public class CMSSDKService : SDKBaseService, ICMSShareSDKService, ICMSInvitationSDKService
{
    public override ServiceLifeScope LifeScope => default(ServiceLifeScope);

    public CMSSDKService()
    {
    }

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
        SDKMethodExecutedResult<object> sDKMethodExecutedResult = await InvokeSDKMethodAsync<object>(clientType, methodName, accessToken);
        if (!sDKMethodExecutedResult.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, sDKMethodExecutedResult.Message);
            return null;
        }
        if (sDKMethodExecutedResult.Result == null)
        {
            return null;
        }
        ShareSettingsInfo dst = CloneObject(sDKMethodExecutedResult.Result, new ShareSettingsInfo());
        return dst;
    }

    /// <summary>
    /// pageSize is passed through unchecked, so zero or negative values reach the client as given.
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
        SDKMethodExecutedResult<object> sDKMethodExecutedResult = await InvokeSDKMethodAsync<object>(clientType, methodName, accessToken, pageSize);
        if (!sDKMethodExecutedResult.Success)
        {
            LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName, methodName, GetType().FullName, sDKMethodExecutedResult.Message);
            return null;
        }
        if (sDKMethodExecutedResult.Result != null)
        {
            // Assumes the client returns an object array; each element is copied into a new
            // ShareSettingsInfo, so an empty array gives an empty array and a result of another
            // type throws an invalid cast.
            return ((object[])sDKMethodExecutedResult.Result).Select((object p) => CloneObject<IShareSettings>(p, new ShareSettingsInfo())).ToArray();
        }
        return null;
    }
}
