using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 应用服务信息提供者
    /// </summary>
    public interface IUnionAppSDKService : IService
    {
        /// <summary>
        /// 依据unionAppId获取UnionAppKey
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IUnionApp GetUnionApp(string unionAppId);
        /// <summary>
        /// 根据DomainName获取Web应用终端
        /// </summary>
        /// <param name="domainName"></param>
        /// <returns></returns>
        IWebApp GetWebAppByDomain(string domainName);
        /// <summary>
        /// 根据微信AppId获取微信应用终端
        /// </summary>
        /// <param name="wxAppId"></param>
        /// <returns></returns>
        IWxApp GetWxAppByAppId(string wxAppId);

        /// <summary>
        /// 获取开放平台应用的配置信息(SDK初始化时调用)
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        string GetUnionAppSetting(string unionAppId, string code);
    }
}
