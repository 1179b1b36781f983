using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.SAAS.SDKServices
{
    /// <summary>
    ///     邮件发送服务
    /// </summary>
    public class MailSDKService : SDKBaseService
    {
        /// <summary>
        ///     声明服务生命周期范围
        /// </summary>
        /// <returns></returns>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

    }

}
