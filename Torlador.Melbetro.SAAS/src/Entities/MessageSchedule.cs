using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// A message a client asked the message server to publish, kept with its publish plan (CronExpression, e.g. "Daily 15:30";
    /// empty: published at once).
    /// </summary>
    public class MessageSchedule : IMessageSchedule
    {
        public long MerchId { get; set; }
        public string HostClientId { get; set; }
        public string HostKey { get; set; }
        public string Authorization { get; set; }
        public string MessageTypeFullName { get; set; }
        public MessagePublishPolicy PublishPolicy { get; set; }
        public string MessageKey { get; set; }
        public BodyFormatType BodyFormat { get; set; }
        public string MessageData { get; set; }
        public bool Receipt { get; set; }
        public string Description { get; set; }
        public string CronExpression { get; set; }
        public string FromIp { get; set; }
    }
}
