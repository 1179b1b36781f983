namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Core;
using System.Threading;

/// <summary>
/// 消息发布服务
/// </summary>
public interface IServerPublishMessageService : IService
{
    /// <summary>
    /// 是否队列空
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// 获取等待的取消令牌
    /// </summary>
    /// <param name="reset">是否重置</param>
    /// <returns></returns>
    CancellationToken GetSleepCanncelToken(bool reset);

    /// <summary>
    /// 设置待发布消息实体
    /// </summary>
    /// <param name="MessageSchedule"></param>
    void PutMessageKeyToQueue(IMessageSchedule MessageSchedule);

    /// <summary>
    /// 从队列中发布消息
    /// </summary>
    /// <returns></returns>
    Task PublishAllFromQueueAsync();
}
