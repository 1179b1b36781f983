/*
 * Timer job provider that takes each message key from the job content, fetches that key's
 * subscription message through the message server adapter service and puts it on the server
 * publish service's queue. The loop runs inside Task.Run and the method awaits it, so Run returns
 * only after every key has been queued.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Contents;

namespace Torlador.Melbetro.Message.Providers
{
    [MyClass("定时发布一个【订阅消息】程序", type: MyClassAttribute.ClassType.JobProvider)]
    public class PublishMessageTimerProvider : BaseTimerProvider<PublishMessageJob>
    {
        public PublishMessageTimerProvider()
        {
        }

        protected override async Task<JobResult> Run(IJobContent jobContent)
        {
            var content = (PublishMessageJob)jobContent;
            var _msgServerAdapterService = ServicesContainer.GetService<IMessageServerAdapterService>();

            // MessageKeyList splits MessageKeys again on each access, so this check and the loop
            // each build their own array.
            if (content.MessageKeyList is not null && content.MessageKeyList.Any())
            {
                await Task.Run(() =>
                {
                    var _serverPublishMsgService = ServicesContainer.GetService<IServerPublishMessageService>();

                    foreach (var item in content.MessageKeyList)
                    {
                        //获取【订阅消息】
                        var msgContent = _msgServerAdapterService.GetMessageSchedule(null, item);

                        //将订阅消息推送到TCP服务器
                        _serverPublishMsgService.PutMessageKeyToQueue(msgContent);
                    }
                });
            }

            // This same result is returned whether or not any keys were queued.
            return new JobResult(true, "没有要发布的消息", new { });
        }
    }
}
