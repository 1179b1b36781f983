using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    ///  消息发布订阅客户端服务器用适配服务
    /// </summary>
    public interface IMessageClientAdapterService : IService
    {
        /// <summary>
        /// 获取消息HTTP客户端配置信息
        /// </summary>
        /// <param name="channelName">业务通道名称</param>
        /// <returns></returns>
        MessageHttpClientConfig GetMessageHttpClientConfig(string channelName);
        
        /// <summary>
        /// 检查AccessToken是否有效
        /// </summary>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        bool CheckAccessToken(string accessToken);


    }
}
