/*
 * General IUnionApp record whose UnionAppName, AccessLevel, UnionAppType and ExpireAt are stored
 * directly, unlike SDKAppInfo and WebAppInfo, which compute them from their own fields. Every
 * property has a setter, so the reflection-based deserializing constructor assigns them all
 * without a CanWrite check; a missing entry makes GetValue throw.
 */
using System;

using System.Reflection;
using System.Runtime.Serialization;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    class UnionAppInfo : IUnionApp
    {
        public long LastUpdateTime { get; set; }

        public string Key { get; set; }

        public string MerchKey { get; set; }

        public string UnionAppId { get; set; }

        public string UnionAppName { get; set; }

        public string ShortName { get; set; }

        public string Logo { get; set; }

        public ApiAccessLevel AccessLevel { get; set; }

        public UnionAppType UnionAppType { get; set; }
        
        public LangCode Lang { get; set; }
        
        public int ExpireAt { get; set; }

        public UnionAppStatus Status { get; set; }

        public bool IsClosed { get; set; }

        /// <summary>
        /// Filled from GetType() on the first serialization call and kept for as long as the type
        /// stays loaded.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;
        public UnionAppInfo()
        {
        }
        public UnionAppInfo(SerializationInfo info, StreamingContext context)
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
