/*
 * Fetches share content through an SDK client resolved at run time by string key and invoked by
 * method name. Both methods validate the access token, resolve the same share client and throw
 * when it is unregistered. They log a failed invocation and return null for it or for an empty
 * payload. Payloads are mapped onto new ShareSettingsInfo objects through CloneObject and returned
 * as IShareSettings.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SDK;
using System.Linq;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    /// 内容管理系统服务
    /// </summary>
    public class CMSSDKService:SDKBaseService, ICMSShareSDKService, ICMSInvitationSDKService
    {
        /// <summary>
        /// One shared instance serves every caller; the class holds no fields of its own.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public CMSSDKService()
        {
        }

        #region 分享内容
        /// <summary>
        /// 获取分享内容实体
        /// </summary>
        /// <param name="accessToken">访问Token</param>
        public async Task<IShareSettings?> GetShareAsync(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new ArgumentNullException(nameof(accessToken));
            }
            string clientKey = "Torlador.SDK.Global.ShareClient";
            string methodName = "GetShare";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { accessToken });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // The payload is mapped onto a new ShareSettingsInfo and exposed through the
            // IShareSettings interface.
            return CloneObject<IShareSettings>(result.Result, new ShareSettingsInfo());
        }

        /// <summary>
        /// 根据商户访问令牌获取推荐的分享内容
        /// </summary>
        /// <param name="accessToken">访问Token</param>
        /// <param name="pageSize">每页显示数量</param>     
        public async Task<IShareSettings[]?> GetRecommendShareListAsync(string accessToken, int pageSize)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new ArgumentNullException(nameof(accessToken));
            }
            string clientKey = "Torlador.SDK.Global.ShareClient";
            string methodName = "GetRecommendShareList";
            Type clientType = GetClientType(clientKey);
            if (clientType == null)
            {
                throw new Exception("客户端类型" + clientKey + "未注册");
            }
            // pageSize is forwarded without range checks, so zero or negative values reach the
            // client unchanged.
            var result = await InvokeSDKMethodAsync<object>(clientType, methodName, new object[] { accessToken,pageSize });
            if (!result.Success)
            {
                LogError(ResultCode.SDKClientInvokeMethodReturnFailed, clientType.FullName!, methodName, this.GetType().FullName!, result.Message);
                return null;
            }
            if (result.Result == null)
            {
                return null;
            }
            // The payload must be an object[], and the cast throws InvalidCastException for any
            // other type, including other collection types. Each element gets its own new
            // ShareSettingsInfo, so an empty array yields an empty result array, not null.
            return ((object[])result.Result).Select(p => CloneObject<IShareSettings>(p, new ShareSettingsInfo())).ToArray();
        }
        #endregion
    }
}
