using System;
using System.Reflection;
using Torlador.Melbetro.ORM.BizModel;
using System.Runtime.Serialization;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Session
{
    /// <summary>
    /// 终端用户会话的数据
    /// </summary>
    [Serializable]
    sealed class SessionMerchUser : ISessionMerchUser, ISerializable
    {
        /// <summary>
        /// Static cache of this type's public properties, shared by all instances and filled on
        /// first use.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;//进行缓存

        #region ISessionMerchUser接口实现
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
        string ISessionData.Nickname => NickName;

        /// <summary>
        /// 店铺所属的商家Key
        /// </summary>
        public string OwnerMerchKey { get; set; }

        /// <summary>
        /// 用户在商家的成员Key，平台用户(melbetro admin)时该key为空
        /// </summary>
        public string MemberKey { get; set; }

        /// <summary>
        /// 是否创始人
        /// </summary>
        public int IsFounder { get; set; }

        /// <summary>
        /// 状态值
        /// </summary>
        public int Status { get; set; }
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
        public SessionMerchUser()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SessionMerchUser(SerializationInfo info, StreamingContext context)
        {
            // The cache may be filled first here or in GetObjectData; both fill it the same way.
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                // Each public property is read by name and type; MemberKey may be stored empty,
                // yet it must still be present under its name.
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
            // Same lazy fill as in the deserializing constructor.
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                // Writes each public property under its own name for the constructor to read back.
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
