using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 消息订阅SDK服务
    /// </summary>
    public interface ISubscribeSDKService : IService
    {
        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="fromUnApp"></param>
        /// <param name="fromIp"></param>
        /// <returns></returns>
        object PublishMessage<T>(T message, IUnionApp fromUnApp, string fromIp) where T : IMessage;
    }
}
