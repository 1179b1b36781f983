/*
 * Scheduled worker that fills a PublishMessageJob with the keys returned by the registered feeding
 * service and hands it to PublishMessageTimerProvider to run.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Contents;
using Torlador.Melbetro.Message.Providers;

namespace Torlador.Melbetro.Message.Workers
{
    [JobWorker("定时发送消息，在整点，15分，30分，45分时启动", new int[] { 0 },
        new int[] { 0, 15, 30, 45 },
        new int[] { },
        new int[] { },
        new int[] { },
        new int[] { },
        false)]
    public class PublishMessageJobWorker : JobWorker<PublishMessageTimerProvider, PublishMessageJob>
    {
        public PublishMessageJobWorker()
        {
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public override async Task<PublishMessageJob> GetJobContentAsync(IOwner owner, ITimerJob timerJob, long time = 0)
        {
            var _feedingService = ServicesContainer.GetService<IPublishMessageJobFeedingService>();

            // With no feeding service registered, MessageKeys stays empty, so the provider finds
            // no keys and queues nothing.
            if (_feedingService == null)
                return new PublishMessageJob();

            var msgKeyList = await _feedingService.GetMessageKeyListAsync();
            // Keys are joined with commas to match the split in MessageKeyList, so a key that
            // itself contains a comma comes back as separate keys.
            var job = new PublishMessageJob()
            {
                MessageKeys = string.Join(',', msgKeyList),
            };

            return job;
        }
    }
}
