/*
 * Producer-side contract that hands a message key to a queue, which a background worker later
 * publishes from.
 */
using System.Security;

namespace Torlador.Melbetro.Message;

public interface IPublishMessageToQueueService:IService
{

    /// <summary>
    /// 将消息的Key投放到后台线程队列，交由后台线程进行发布
    /// </summary>
    /// <param name="messageKey"></param>
    void PutMessageContentKeyToQueue(string messageKey);




}
