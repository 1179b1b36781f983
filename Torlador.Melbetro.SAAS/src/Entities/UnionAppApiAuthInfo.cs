/*
 * One API permission entry for a union app: host address, controller name, URL pattern and source
 * IP, stamped with a last-update time. It saves and restores itself through a SerializationInfo.
 * Both directions walk one static property list built on first use and key each value by property
 * name.
 */
using System;

using System.Reflection;
using System.Runtime.Serialization;
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    public class UnionAppApiAuthInfo : IUnionAppApiAuth
    {
        public long LastUpdateTime { get; set; }

        public string UnionAppId { get; set; }

        public string HostAddress { get; set; }

        public string ControllerName { get; set; }

        public string UrlPattern { get; set; }

        public string FromIp { get;set; }

        /// <summary>
        /// Shared by all instances; if several calls run first at the same moment, each may build
        /// the list, and the resulting lists are equal.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;
        public UnionAppApiAuthInfo()
        {
        }
        public UnionAppApiAuthInfo(SerializationInfo info, StreamingContext context)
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
