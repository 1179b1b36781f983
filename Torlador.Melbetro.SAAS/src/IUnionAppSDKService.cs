/*
 * Gets a union app or one of its settings by id and code, a web app by domain name, and a Wx app
 * by app id.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS
{
    public interface IUnionAppSDKService : IService
    {
        IUnionApp GetUnionApp(string unionAppId);
        string GetUnionAppSetting(string unionAppId, string code);

        IWebApp GetWebAppByDomainName(string domainName);

        IWxApp GetWxAppByAppId(string wxAppId);
    }
}
