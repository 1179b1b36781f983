/*
 * Session payload with five user fields that controls its own binary serialization. GetObjectData
 * writes each public property by name, and the serialization constructor reads each one back by
 * name and type. Both paths use a single reflected property list, which is cached statically and
 * filled on first use by either path.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.WebApi.Session
{
    /// <summary>
    /// 会话数据对象
    /// 只有这个类可以序列化到会话对象中
    /// </summary>
    [Serializable]
    sealed class SessionData : ISessionData, ISerializable
    {
        /// <summary>
        /// Shared by all instances: filled once from GetProperties and reused afterwards.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;

        /// <summary>
        /// 用户主键标识
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 用户标识
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 会话联系人名称
        /// </summary>
        public string Nickname { get; set; }
        /// <summary>
        /// 上一次会话IP地址
        /// </summary>
        public string LastIp { get; set; }
        /// <summary>
        /// 上一次会话时间
        /// </summary>
        public long LastTime { get; set; }

        public SessionData()
        {
        }

        public SessionData(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
            {
                _list = this.GetType().GetProperties();
            }
            foreach (PropertyInfo property in _list)
            {
                // Values are matched by property name, so property order does not matter. A name
                // missing from info makes GetValue throw.
                property.SetValue(this, info.GetValue(property.Name, property.PropertyType));
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
            {
                _list = this.GetType().GetProperties();
            }
            foreach (PropertyInfo property in _list)
            {
                info.AddValue(property.Name, property.GetValue(this, null));
            }
        }
    }
}
