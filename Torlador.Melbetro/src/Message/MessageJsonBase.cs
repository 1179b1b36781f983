/*
 * Abstract JSON message base that stores a Key and HostKey, taking the host key from SysMonitor
 * when only a key is given, and returns Description as its text. Publish policy, cron expression,
 * description and the receipt flag are marked JsonIgnore, so System.Text.Json serialization leaves
 * them out.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// 消息基类
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class MessageJsonBase : IMessageJson
    {
        [JsonIgnore]
        public bool DefaultReceipt { get; set; }

        [JsonIgnore]
        public JsonObject MessageBody => JsonHelper.GetJsonObject(this);

        public MessageJsonBase(string key) : this(key, SysMonitor.GetHostKey())
        {
        }

        public string HostKey { get; protected set; } = "";

        public string Key { get; protected set; } = "";

        [JsonIgnore]
        public MessagePublishPolicy PublishPolicy { get; set; } = MessagePublishPolicy.All;

        [JsonIgnore]
        public string CronExpression { get; set; } = "";

        [JsonIgnore]
        public string Description { get; set; } = "";

        public MessageJsonBase(string key, string hostKey)
        {
            Key = key;
            HostKey = hostKey;
        }

        public string GetText()
        {
            return Description;
        }
    }
}
