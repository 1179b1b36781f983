/*
 * Holds one session as a cacheable object: identity fields, client details, an expiry window and a
 * payload stored as text. The constructors stamp creation time, compute ExpireAt from the span,
 * record the machine's first internal IP and serialize the payload. GetData, TryGetData and
 * SetData go through the private Serialize and Deserialize pair. That pair first turns the value
 * into a string (ToString for value types and strings, JSON otherwise), then passes it through the
 * ISerializeHelper from the services container. DataType keeps the runtime type's full name so
 * readers can ask for a type check.
 */
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.ORM.ClassModel;

using System.Text.Json;

namespace Torlador.Melbetro.WebApi.Session
{
    using Exception = System.Exception;
    /// <summary>
    /// 会话数据
    /// </summary>
    [Serializable]
    public class Session :  IObject, ISession, ICacheObject
    {
        /// <summary>
        /// SessionKey is an alias of ObjectKey. Key is a separate per-instance GUID, exposed as
        /// Token.
        /// </summary>
        public string SessionKey => ObjectKey;
        /// <summary>
        /// 会话分组,建议设置为业务名称,不允许动态修改
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// 会话标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserKey {  get; set; }
        /// <summary>
        /// 对象标识
        /// </summary>
        public string ObjectKey { get; set; }
        /// <summary>
        /// 会话数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 会话数据
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpireAt { get; set; }
        /// <summary>
        /// 时间间隔
        /// </summary>
        public TimeSpan TimeSpan { get; set; }

        /// <summary>
        /// Whole seconds of TimeSpan with fractions truncated. For example, the default 30 minutes
        /// gives 1800.
        /// </summary>
        public int Duration => (int)this.TimeSpan.TotalSeconds;
        /// <summary>
        /// 会话创建时间
        /// </summary>
        public DateTime CreateTime { get; private set; }
        /// <summary>
        /// 会话修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }


        /// <summary>
        /// 客户端IP
        /// </summary>
        public string ClientIp { get; set; }

        /// <summary>
        /// 客户端访问域名
        /// </summary>
        public string FromHost { get; set; }

        /// <summary>
        /// 访问来源
        /// </summary>
        public string FromReferer { get; set; }

        /// <summary>
        /// 访问来源
        /// </summary>
        public string FromUserAgent { get; set; }

        /// <summary>
        /// 会话所在机器
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// 会话相关元素的描述信息
        /// </summary>
        public string Description { get; set; }

        public string Token => this.Key;

        public string Text => $"SESSION({this.UserKey})";

        public string BrowserId { get; set; }

        public string CookiesId { get; set; }

        /// <summary>
        /// Leaves every field at its default, including CreateTime, which has a private setter and
        /// is set only by the other two constructors.
        /// </summary>
        public Session()
        {
        }
        /// <summary>
        /// 会话保持时间默认30分钟
        /// </summary>
        /// <param name="group"></param>
        /// <param name="sessionKey"></param>
        /// <param name="data"></param>
        /// <param name="minutes"></param>
        public Session(string group, string sessionKey, ISessionData data, int minutes = 30)
        {
            this.Group = group;
            // Each new session gets a fresh GUID as Key, independent of the sessionKey argument,
            // which is stored in ObjectKey.
            this.Key = System.Guid.NewGuid().ToString();
            this.ObjectKey = sessionKey;
            this.CreateTime = System.DateTime.Now;
            this.ModifyTime = System.DateTime.Now;
            this.Data = this.Serialize(data);
            // DataType records the runtime type, so a SessionData passed as ISessionData is stored
            // under the SessionData full name. data must be non-null for GetType to succeed.
            this.DataType = data.GetType().FullName;
            this.TimeSpan = new TimeSpan(0, minutes, 0);
            // Expiry is computed once at construction as now plus the span, e.g. 30 minutes after
            // creation with the default.
            this.ExpireAt = System.DateTime.Now.Add(this.TimeSpan);
            this.Host = this.GetInternalIp();
        }
        public Session(string group, string sessionKey, ISessionData data,  TimeSpan timeSpan)
        {
            this.Group = group;
            this.Key = System.Guid.NewGuid().ToString();
            this.ObjectKey = sessionKey;
            this.CreateTime = System.DateTime.Now;
            this.ModifyTime = System.DateTime.Now;
            this.Data = this.Serialize(data);
            this.DataType = data.GetType().FullName;
            this.TimeSpan = timeSpan;
            this.ExpireAt = System.DateTime.Now.Add(timeSpan);
            this.Host = this.GetInternalIp();
        }

        T ISession.GetData<T>()
        {
            return this.GetData<T>(false);
        }

        void ISession.SetData<T>(T data)
        {
            this.SetData<T>(data);
        }
        /// <summary>
        /// With checkType set, the stored DataType must equal typeof(T).FullName exactly, so asking
        /// for an interface or base type of the stored object returns default. Without the check,
        /// the stored text is deserialized as T regardless of DataType.
        /// </summary>
        public T GetData<T>(bool checkType = false)
        {
            if (checkType)
            {
                if (this.DataType != typeof(T).FullName)
                {
                    return default;
                }
            }
            return this.Deserialize<T>(this.Data);
        }
        public bool TryGetData<T>(out T data, bool checkType = false)
        {
            if (checkType)
            {
                if (this.DataType != typeof(T).FullName)
                {
                    data = default;
                    return false;
                }
            }
            // Returns true whenever the type check passes or is skipped, even when Deserialize
            // yields a default value.
            data = this.Deserialize<T>(this.Data);
            return true;
        }

        public void SetData<T>(T data)
        {
            // Type name and payload are replaced together, so DataType stays in step with Data. A
            // null argument throws at GetType.
            this.DataType = data.GetType().FullName;
            this.Data = this.Serialize(data);
        }

        private string GetInternalIp()
        {
            var ips=SysMonitor.GetInternalIp(false);
           // Uses the first address in the list returned by SysMonitor.
           return ips[0];
        }

        #region 序列化


        private string Serialize(object data)
        {
            var sh =  ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());
            var type = data.GetType();
            string jsonStr = "";
            string serializable = "";


            try
            {
                // Value types and strings are stored via ToString, so 5 becomes "5"; other objects
                // become JSON first. Either string is then passed through the serialize helper.
                if (type.IsValueType || type == typeof(string))
                {
                    jsonStr = data.ToString()!;
                }
                else
                {
                    jsonStr = JsonHelper.GetJsonString(data)!;
                }

                serializable = sh.Serialize(jsonStr);
                var tt = serializable.Length;
            }
            catch (Exception ex)
            { }


            // If any step threw, serializable is still the empty string from its initializer, and
            // that is what ends up in Data.
            return serializable;
        }
        private T Deserialize<T>(string stream)
        {

            var sh = ServicesContainer.GetService<ISerializeHelper>(new SerializeHelper());
            var type = typeof(T);
            T t = default;

            try
            {
                // Reverses Serialize: the helper restores the intermediate string. That string is
                // converted with ConvertTo for value types and strings, or parsed as JSON with web
                // defaults (camelCase, case-insensitive names) otherwise. For example, a stored 5
                // reads back as int 5.
                string jsonStr = sh.Deserialize<string>(stream);

                if (type.IsValueType || type == typeof(string))
                {
                    t = jsonStr.ConvertTo<T>();
                }
                else
                {

                    t = JsonHelper.FormatJsonString<T>(jsonStr, JsonSerializerDefaults.Web);

                }

            }
            catch (Exception ex)
            {  }

            // Any failure leaves t at default(T), so errors surface as default values rather than
            // exceptions.
            return t!;
        }

        #endregion
    }
}
