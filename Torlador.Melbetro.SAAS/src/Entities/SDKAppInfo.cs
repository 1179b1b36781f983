/*
 * Describes an SDK application and presents it through the IUnionApp view, computing UnionAppId,
 * UnionAppName, UnionAppType, AccessLevel and ExpireAt from ClientId, Name, a fixed SDKApp type,
 * the integer AccessLevel and EndTime. It also carries start and end times, IP and controller
 * lists with the CheckIp and CheckController flags, language, status and a closed flag.
 * Serialization goes by reflection over a lazily cached static list of public properties, storing
 * each value under its name.
 */
using System;

using System.Reflection;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    class SDKAppInfo : ISDKApp
    {
        public long LastUpdateTime { get; set; }

        public long Id { get;set; }
        public string Key { get;set; }

        public string MerchKey { get;set; }
		
        public string SDKFullName { get;set; }
        public int AccessLevel { get;set; }
        public string Name { get;set; }
        public string ShortName { get;set; }
        public string Logo { get; set; }
		
        public string ClientId { get;set; }
        
        public int StartTime { get;set; }
        public int EndTime { get;set; }

        public bool CheckIp { get;set; }
        public bool CheckController { get;set; }

        public string[] IpList { get; set; }
        public string[] AuthControllers { get; set; }

        public LangCode Lang { get; set; }
        
        public bool IsClosed { get;set; }

        /// <summary>
        /// Computed from ClientId, so the union-app id and the client id are always the same
        /// string.
        /// </summary>
        public string UnionAppId
        {
            get { return ClientId; }
        }

        public UnionAppStatus Status { get; set; }

        string IUnionApp.UnionAppName
        {
            get { return Name; }
        }

        /// <summary>
        /// Explicit implementations are not public, so GetProperties leaves them out of
        /// serialization; they are reached only through an IUnionApp reference.
        /// </summary>
        UnionAppType IUnionApp.UnionAppType
        {
            get { return UnionAppType.SDKApp; }
        }

        /// <summary>
        /// Casts the stored int without checking it, so a value with no matching ApiAccessLevel
        /// member still passes through as that number.
        /// </summary>
        ApiAccessLevel IUnionApp.AccessLevel
        {
            get { return (ApiAccessLevel)AccessLevel; }
        }

        /// <summary>
        /// IUnionApp.ExpireAt comes from EndTime; StartTime is not part of that view.
        /// </summary>
        int IUnionApp.ExpireAt
        {
            get { return this.EndTime; }
        }

        [NonSerialized]
        static PropertyInfo[] _list;
        public SDKAppInfo()
        {
        }
        /// <summary>
        /// Computed properties such as UnionAppId have no setter, so they are skipped during
        /// deserialization.
        /// </summary>
        public SDKAppInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                if (p.CanWrite)
                    p.SetValue(this, info.GetValue(p.Name, p.PropertyType));
            }
        }

        /// <summary>
        /// Also writes get-only properties such as UnionAppId, adding keys that the constructor
        /// then skips.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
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
