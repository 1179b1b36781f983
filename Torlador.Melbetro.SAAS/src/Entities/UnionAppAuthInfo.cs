/*
 * An authorization record linking a union app to a merchant: authorization type and code, access
 * level, start and end times, a result status, an access host, and IP and API lists kept as single
 * strings with their check flags. It serializes by reflection over a lazily cached static list of
 * public properties, storing each value under its name.
 */
using System;

using System.Reflection;
using System.Runtime.Serialization;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    public class UnionAppAuthInfo : IUnionAppAuth
    {
        public long LastUpdateTime { get; set; }

        public string Key { get; set; }

        public long MerchId { get; set; }

        public string UnionAppId { get; set; }
		
		public string AuthorizationType { get; set; }
		
		public string AuthorizationCode { get; set; }
        
        public ApiAccessLevel AccessLevel { get; set; }
		
		public int StartTime { get; set; }
		public int EndTime { get; set; }

        public UnionAppAuthorizationResult ResultStatus { get; set; }

        public string AuthAccessHost { get; set; }

        public bool CheckIp { get; set; }

        /// <summary>
        /// Unlike the array-typed lists on SDKAppInfo and WebAppInfo, IpList and ApiAuthList are
        /// plain strings, and this class does not split them.
        /// </summary>
        public string IpList { get; set; }

        public bool CheckController { get; set; }

        public string ApiAuthList { get; set; }
        
        [NonSerialized]
        static PropertyInfo[] _list;
        public UnionAppAuthInfo()
        {
        }
        public UnionAppAuthInfo(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                p.SetValue(this, info.GetValue(p.Name, p.PropertyType));
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
