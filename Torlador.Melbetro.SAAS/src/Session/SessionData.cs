/*
 * Holds an end user's session fields and serializes them through ISerializable by reflecting over
 * its public properties. GetObjectData writes each property by name, and the serialization
 * constructor reads each one back by name and type. The PropertyInfo array is cached once for the
 * type and filled by whichever of the two runs first.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Session
{
    /// <summary>
    /// 终端用户会话的数据
    /// </summary>
    [Serializable]
    sealed class SessionData : ISessionData, ISerializable
    {
        [NonSerialized]
        static PropertyInfo[] _list;//进行缓存

        #region ISessionData接口实现
        /// <summary>
        /// 用户Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Key值
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 终端用户昵称
        /// </summary>
        public string NickName { get; set; }
        
        /// <summary>
        /// 登录的Ip
        /// </summary>
        public string LastIp { get; set; }

        /// <summary>
        /// 登录时间戳
        /// </summary>
        public long LastTime { get; set; }
        #endregion

        /// <summary>
        /// 实体类型默认构建函数
        /// </summary>
        public SessionData()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SessionData(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                // info.GetValue throws when a name is missing, so data written before a property
                // was added, or before one was renamed, cannot be read back.
                p.SetValue(this, info.GetValue(p.Name, p.PropertyType));
            }
        }

        /// <summary>
        /// 序列化到字节流
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                // A null string such as an unset NickName is stored as null and comes back as
                // null.
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
