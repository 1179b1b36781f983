/*
 * Models one cached session: a key that is also exposed as Token, the owning group, a user id, an
 * arbitrary payload with its runtime type name, a lifetime with its absolute expiry, and where the
 * request came from. Both constructors that take data stamp the creation and modification times,
 * set ExpireAt to now plus the lifetime, and record this machine's address via SysMonitor. The
 * parameterless constructor leaves every field at its default. GetData and SetData read and
 * replace the payload; SetData refreshes DataType but leaves ModifyTime and ExpireAt unchanged.
 */
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 会话信息
    /// </summary>
    [Serializable]
    public class Session : IObject, IXmlNode, ISession
    {
        public string Group { get; set; }
        public string Key { get; set; }
        public string UserId { get; set; }
        public string DataType { get; set; }
        public object Data { get; set; }
        public DateTime ExpireAt { get; set; }
        public TimeSpan TimeSpan { get; set; }
        public int Duration
        {
            // The seconds are truncated, so 90.7 seconds gives 90 and a 30-minute lifetime gives
            // 1800.
            get { return (int)TimeSpan.TotalSeconds; }
        }
        public DateTime CreateTime { get; private set; }
        public DateTime ModifyTime { get; set; }
        public string ClientIP { get; set; }
        public string FromHost { get; set; }
        public string FromReferer { get; set; }
        public string FromUserAgent { get; set; }

        /// <summary>
        /// 会话所在的主机地址
        ///</summary>
        public string Host { get; set; }

        public string Token
        {
            get { return Key; }
        }

        public string Text
        {
            get { return "SESSION(" + UserId + ")"; }
        }
        public Session()
        {

        }
        /// <summary>
        /// The key is a new GUID. Data must not be null, because its GetType is read below. With
        /// the default of 30 minutes, ExpireAt is the creation time plus 30 minutes.
        /// </summary>
        public Session(string group, object data, int minutes = 30)
        {
            Group = group;
            Key = Guid.NewGuid().ToString();
            CreateTime = DateTime.Now;
            ModifyTime = DateTime.Now;
            Data = data;
            DataType = data.GetType().FullName;
            TimeSpan = new TimeSpan(0, minutes, 0);
            // ExpireAt is computed only here, so setting TimeSpan later does not move the expiry.
            ExpireAt = DateTime.Now.Add(TimeSpan);
            Host = GetInternalIP();
        }
        public Session(string group, string key, object data, TimeSpan timeSpan)
        {
            Group = group;
            Key = key;
            CreateTime = DateTime.Now;
            ModifyTime = DateTime.Now;
            Data = data;
            DataType = data.GetType().FullName;
            TimeSpan = timeSpan;
            ExpireAt = DateTime.Now.Add(timeSpan);
            Host = GetInternalIP();
        }

        /// <summary>
        /// A plain cast: it throws InvalidCastException when T does not match the stored object,
        /// and NullReferenceException when T is a value type and Data is null.
        /// </summary>
        public T GetData<T>()
        {
            return (T)this.Data;
        }
        public void SetData<T>(T data)
        {
            this.DataType = data.GetType().FullName;
            this.Data = data;
        }

        private string GetInternalIP()
        {
            // Takes the first entry of the list SysMonitor returns; an empty list throws here.
            return SysMonitor.GetInternalIP(false)[0];
        }
    }

}
