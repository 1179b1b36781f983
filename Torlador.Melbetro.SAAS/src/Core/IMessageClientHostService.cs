using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// An internal host contract that both publishes and subscribes. CheckChannel and
    /// CheckAccessToken only return true or false and give no reason for a rejection.
    /// InitialMessageHost is the async setup step for the host.
    /// </summary>
    internal interface IMessageClientHostService : IPublisherService, ISubscriberService
    {
        /// <summary>
        /// 返回消息HttpClient配置信息
        /// </summary>
        /// <returns></returns>
        MessageHttpClientConfig GetMessageHttpClientConfig();
        /// <summary>
        /// 检查消息Http Client的通道是否合法
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        bool CheckChannel(string channel);
        /// <summary>
        /// 检查消息Http Client的AccessToken是否合法
        /// </summary>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        bool CheckAccessToken(string accessToken);
        /// <summary>
        /// 初始化消息主机
        /// </summary>
        /// <returns></returns>
        Task InitialMessageHost();
    }
}
