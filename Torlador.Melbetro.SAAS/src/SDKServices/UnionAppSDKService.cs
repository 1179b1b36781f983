/*
 * Fetches union app, web app and wx app records, plus union app settings, through the reflective
 * invoker of SDKBaseService. Each method checks its arguments, then resolves the client type by a
 * fixed name and throws if it is not registered. It then calls the client method of the same
 * purpose by name. Any failure the invoker reports becomes null, or an empty string for settings,
 * so callers cannot tell a failed call from a record that does not exist.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.SDK;
using System;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    public partial class UnionAppSDKService : SDKBaseService, IUnionAppSDKService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.SingleInstance;

        public UnionAppSDKService() : base()
        {

        }
        public IUnionApp GetUnionApp(string unionAppId)
        {
            if (string.IsNullOrEmpty(unionAppId))
            {
                throw new ArgumentNullException(nameof(unionAppId));
            }
            // The same fixed client type name is resolved in every method here, on each call.
            string sdkClientName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = GetClientType(sdkClientName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientName + "未注册");
            }
            // The lookup matches GetUnionApp(String). The value must be a UnionAppInfo, or the
            // call counts as failed and null is returned.
            var execRs = InvokeSDKMethod<UnionAppInfo>(sdkClientType, "GetUnionApp", unionAppId);
            if(execRs.Success==false)
            {
                return null;
            }
            return execRs.Result;
        }

        public virtual IWebApp GetWebAppByDomainName(string domainName)
        {

            if (string.IsNullOrEmpty(domainName))
            {
                throw new ArgumentNullException(nameof(domainName));
            }
            string sdkClientName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = GetClientType(sdkClientName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientName + "未注册");
            }
            // The lookup matches GetWebAppByDomainName(String), and the result must be a
            // WebAppInfo.
            var execRs = InvokeSDKMethod<WebAppInfo>(sdkClientType, "GetWebAppByDomainName", domainName);
            if (execRs.Success == false)
            {
                return null;
            }
            return execRs.Result;
        
        }
        public virtual IWxApp GetWxAppByAppId(string wxAppId)
        {
            if (string.IsNullOrEmpty(wxAppId))
            {
                throw new ArgumentNullException(nameof(wxAppId));
            }
            string sdkClientName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = GetClientType(sdkClientName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientName + "未注册");
            }
            // The lookup matches GetWxAppByAppId(String), and the result must be a WxAppInfo.
            var execRs = InvokeSDKMethod<WxAppInfo>(sdkClientType, "GetWxAppByAppId", wxAppId);
            if (execRs.Success == false)
            {
                return null;
            }
            return execRs.Result;
        }
        public virtual string GetUnionAppSetting(string unionAppId, string code)
        {
            if (string.IsNullOrEmpty(unionAppId))
            {
                throw new ArgumentNullException(nameof(unionAppId));
            }
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException(nameof(code));
            }
            string sdkClientName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = GetClientType(sdkClientName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientName + "未注册");
            }
            // Two string arguments select GetUnionAppSetting(String, String).
            var execRs = InvokeSDKMethod<string>(sdkClientType, "GetUnionAppSetting", unionAppId, code);
            if (execRs.Success == false)
            {
                // Failure yields an empty string here, unlike the null returned by the other
                // lookups.
                return "";
            }
            return execRs.Result;
        }
    }
}
