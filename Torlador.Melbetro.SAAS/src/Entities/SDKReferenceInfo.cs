/*
 * Records an SDK reference (assembly name and version, client type and id, an Authorization value,
 * a login URL and a lock flag) and copies it to and from a SerializationInfo by reflection over a
 * cached list of public properties.
 */
using System;

using System.Reflection;

namespace Torlador.Melbetro.SAAS.Entities
{
    using Torlador.Melbetro.SDK;
    using System.Runtime.Serialization;

    [Serializable]
    class SDKReferenceInfo : ISDKReference
    {
        public long Id { get;set; }
        public string Key { get;set; }

        public string AssemblyName { get; set; }
        public string AssemblyVersion { get; set; }

        public string SDKClientType { get;set; }

        public string ClientId { get;set; }

        /// <summary>
        /// The obsolete ClientSecret is still public, so it stays in the reflected property list
        /// and is still written and read.
        /// </summary>
        [Obsolete("将不再支持，请使用Authorization代替")]
        public string ClientSecret { get; set; }

        public string Authorization { get; set; }

        public string LoginUrl { get;set; }
        
        public bool IsLocked { get;set; }

        [NonSerialized]
        static PropertyInfo[] _list;
        public SDKReferenceInfo()
        {
        }
        public SDKReferenceInfo(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                // Every property, ClientSecret included, needs an entry, or GetValue throws.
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
