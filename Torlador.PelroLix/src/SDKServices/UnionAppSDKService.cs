/*
 * Looks up union apps, web apps, Wx apps and union app settings through a union app SDK client
 * type resolved by name. Each method checks its string arguments first, then resolves the client
 * type, then calls the SDK through the typed InvokeSDKMethod overload. Results therefore arrive
 * already as UnionAppInfo, WebAppInfo, WxAppInfo or string and are returned without cloning. A
 * failed call yields null, or an empty string for settings.
 */
using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using System;
using System.Text.Json;
using Melbetro=Torlador.Melbetro;
using MelbetroCore=Torlador.Melbetro.Core;
using Torlador.Melbetro.SDK;
using Torlador.Melbetro.SAAS;
using Torlador.PelroLix;
using Torlador.PelroLix.Entities;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// 联合应用SDK
    /// </summary>
    public class UnionAppSDKService : SDKBaseService, IUnionAppSDKService
    {
        #region Constructors
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public UnionAppSDKService()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 获取服务生命周期方式
        /// </summary>
        public override Melbetro.Core.ServiceLifeScope LifeScope
        {
            // A single shared instance is kept; every method works only from its arguments and the
            // resolved client type, with no fields in between.
            get
            {                //实现 Melbetro.Core.IService 接口时生效
                //指定服务的生命周期处理方式
                //Singleton:服务被创建后，对全局有效，内存保持服务实例，默认方式
                //RequestLifetime:服务从创建到Http请求完成，此作用域在http请求完成后释放
                return Melbetro.Core.ServiceLifeScope.Singleton;
            }
        }
        #endregion

        //获取联合应用
        public IUnionApp GetUnionApp(string unionAppId)
        {
            // Arguments are checked before the client type is resolved, so an empty id throws
            // ArgumentNullException even when the SDK is not registered.
            if (string.IsNullOrEmpty(unionAppId))
            {
                throw new ArgumentNullException("unionAppId");
            }
            
            string sdkClientTypeName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            // The typed overload is given UnionAppInfo, and result.Result is returned as the
            // IUnionApp; a successful call whose result is null also returns null.
            var result = this.InvokeSDKMethod<UnionAppInfo>(sdkClientType, "GetUnionApp", unionAppId);
            if (!result.Success)
            {
                return null;
            }

            return result.Result;
        }

        //获取Web应用
        public virtual IWebApp GetWebAppByDomainName(string domainName)
        {
            if (string.IsNullOrEmpty(domainName))
            {
                throw new ArgumentNullException("domainName");
            }
            
            string sdkClientTypeName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            var result = this.InvokeSDKMethod<WebAppInfo>(sdkClientType, "GetWebAppByDomainName", domainName);
            if (!result.Success)
            {
                return null;
            }

            return result.Result;
        }

        //获取Wx应用
        public virtual IWxApp GetWxAppByAppId(string wxAppId)
        {
            if (string.IsNullOrEmpty(wxAppId))
            {
                throw new ArgumentNullException("wxAppId");
            }
            
            string sdkClientTypeName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            var result = this.InvokeSDKMethod<WxAppInfo>(sdkClientType, "GetWxAppByAppId", wxAppId);
            if (!result.Success)
            {
                return null;
            }

            return result.Result;
        }

        //获取联合应用配置
        public virtual string GetUnionAppSetting(string unionAppId, string code)
        {
            if (string.IsNullOrEmpty(unionAppId))
            {
                throw new ArgumentNullException("unionAppId");
            }

            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }

            string sdkClientTypeName = "Torlador.SDK.UnionApp.Client";
            Type sdkClientType = this.GetClientType(sdkClientTypeName);
            if (sdkClientType == null)
            {
                throw new Exception("客户端类型" + sdkClientTypeName + "未注册");
            }

            // The setting is fetched by union app id and code. A failed call returns the empty
            // string, which callers cannot tell apart from a setting whose value is empty.
            var result = this.InvokeSDKMethod<string>(sdkClientType, "GetUnionAppSetting", unionAppId, code);
            if (!result.Success)
            {
                return "";
            }

            return result.Result;
        }
    }
}
