namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message.Entities;
using System.Threading.Tasks;

/// <summary>
/// 订阅者通道探测服务
/// </summary>
internal interface ISubscriberChannelTestService : IService
{
    /// <summary>
    /// 对所有订阅通道进行探测
    /// </summary>
    /// <returns></returns>
    Task TestAllChannelsAsync();

    /// <summary>
    /// 对指定订阅者通道进行探测
    /// </summary>
    /// <param name="subscriber"></param>
    /// <returns></returns>
    Task<bool> TestSubscriberChannelAsync(ISubscriber subscriber);
}
