/*
 * Carries a merchant user's account data (owning merchant key, linked member, role, permissions
 * string, last IP and time, and a status enum) and saves or restores it through a
 * SerializationInfo. The deserializing constructor and GetObjectData share one lazily built static
 * list of public properties, reading and writing each value under the property's name.
 */
using System;

using System.Reflection;

namespace Torlador.Melbetro.SAAS.Entities
{

    [Serializable]
    public class MerchantUserInfo : IMerchantUser
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string OwnerMerchKey { get; set; }

        public long MemberId { get; set; }
        public string OpenId { get; set; }

        public long RoleId { get; set; }

        public string NickName { get; set; }
        public string Avatar { get; set; }
        public string MobileNo { get; set; }
        public string Perms { get; set; }

        public bool IsFounder { get; set; }
        public string LastIp { get; set; }
        public long LastTime { get; set; }

        public MerchUserStatus Status { get; set; }

        /// <summary>
        /// Built on the first constructor or GetObjectData call and reused by every instance
        /// afterwards.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;
        public MerchantUserInfo()
        {
        }
        public MerchantUserInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (_list == null)
                _list = this.GetType().GetProperties();
            foreach (PropertyInfo p in _list)
            {
                // Passing PropertyType lets GetValue convert the stored entry back to that type,
                // so Status comes back as MerchUserStatus; a name with no entry makes GetValue
                // throw.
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
