/*
 * Contract for looking up union apps and their settings, web apps by domain name and Wx apps by
 * their WxAppId.
 */
using Torlador.Melbetro.Core;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.SDKServices
{
    public interface IUnionAppSDKService : IService
    {
        IUnionApp GetUnionApp(string unionAppId);
        string GetUnionAppSetting(string unionAppId, string code);
        IWebApp GetWebAppByDomainName(string domainName);

        IWxApp GetWxAppByAppId(string wxAppId);
    }
}
