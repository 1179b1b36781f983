/*
 * Holds a merchant's identity and profile fields and copies them to and from a SerializationInfo
 * by reflection. The deserializing constructor and GetObjectData walk the same cached list of
 * public properties and store each value under the property's own name, so renaming a property
 * changes its stored key.
 */
using System;

using System.Reflection;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    public class MerchantInfo : IMerchant
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string MerchantNo { get; set; }
        public long FounderMemberId { get; set; }
        public int Status { get; set; }
        public string Name { get; set; }
        public string Telephone { get; set; }
        public string Logo { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Group { get; set; }

        /// <summary>
        /// Filled once on first use and shared by all instances; because entries are keyed by name,
        /// the order GetProperties returns does not matter.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;
        public MerchantInfo()
        {
        }
        public MerchantInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                // SerializationInfo.GetValue throws when a name has no entry, so data written
                // before a property existed cannot be read back.
                p.SetValue(this, info.GetValue(p.Name, p.PropertyType));
            }
        }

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
