using System;

using System.Reflection;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    class WebAppInfo : IWebApp
    {
        public long LastUpdateTime { get; set; }

        public long Id { get;set; }
        public string Key { get;set; }

        public string MerchKey { get;set; }
		
        public string ClientId { get;set; }
        public string Name { get;set; }
        public string ShortName { get;set; }
        public string SiteNo { get; set; }
        public string Logo { get; set; }
        public LangCode Lang { get; set; }
		/// <summary>
		/// The IUnionApp.AccessLevel view casts this int to ApiAccessLevel without any range check.
		/// </summary>
		public int AccessLevel { get;set; }
        
        public string AuthDomain { get; set; }

        public string TemplateKey { get;set; }
        public int StartTime { get;set; }
        public int EndTime { get;set; }

        public string Version { get; set; }

        public long PublishTime { get; set; }

        public bool CDNEnabled { get; set; }

        public string GlobalJs { get; set; }

        public string Copyright { get; set; }

        public OssServiceCode OssProvider { get; set; }
        public string BucketKey { get; set; }

        public bool CheckIp { get;set; }
        public bool CheckController { get;set; }

        public string[] IpList { get; set; }
        public string[] AuthControllers { get; set; }
        
        public bool IsClosed { get;set; }

        /// <summary>
        /// Get-only and computed from ClientId, so GetObjectData writes it while the deserializing
        /// constructor skips it; after reading, it follows the restored ClientId.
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
        /// Explicit interface members are not public, so the reflected property list omits them and
        /// they are neither written nor read.
        /// </summary>
        UnionAppType IUnionApp.UnionAppType
        {
            get { return UnionAppType.Web; }
        }

        ApiAccessLevel IUnionApp.AccessLevel
        {
            get { return (ApiAccessLevel)AccessLevel; }
        }

        int IUnionApp.ExpireAt
        {
            get { return this.EndTime; }
        }

        [NonSerialized]
        static PropertyInfo[] _list;
        public WebAppInfo()
        {
        }
        /// <summary>
        /// UnionAppId has no setter, so it is skipped when the stored data is read
        /// back.
        /// </summary>
        public WebAppInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                if (p.CanWrite)
                    p.SetValue(this, info.GetValue(p.Name, p.PropertyType));
            }
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            // Array properties such as IpList and AuthControllers are stored as the array objects
            // themselves, each under its property name.
            foreach (PropertyInfo p in _list)
            {
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
