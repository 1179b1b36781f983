using System.Reflection;
using System.Runtime.Serialization;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.Account.Session
{
    /// <summary>
    /// 账户会话数据：账户、应用及账户在该应用中的OpenId
    /// </summary>
    [Serializable]
    public class AccountSession : IAccountSession
    {
        [NonSerialized]
        static PropertyInfo[] _list;

        public long Id { get; set; }
        public string Key { get; set; } = "";
        public string NickName { get; set; } = "";
        string ISessionData.Nickname => NickName;
        public string LastIp { get; set; } = "";
        public long LastTime { get; set; }
        public string OpenId { get; set; } = "";
        public string UnionAppId { get; set; } = "";
        public int Status { get; set; }
        public SessionType SessionType { get; set; }

        public AccountSession()
        {
        }

        public AccountSession(SerializationInfo info, StreamingContext context)
        {
            _list ??= GetType().GetProperties();
            foreach (PropertyInfo property in _list)
            {
                property.SetValue(this, info.GetValue(property.Name, property.PropertyType));
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            _list ??= GetType().GetProperties();
            foreach (PropertyInfo property in _list)
            {
                info.AddValue(property.Name, property.GetValue(this, null));
            }
        }
    }
}
