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
    sealed class SessionMember : ISessionMember, ISerializable
    {
        /// <summary>
        /// Static cache of this type's public properties, shared by every instance and filled on
        /// first serialize or deserialize.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;//进行缓存

        #region ISessionMember接口实现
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
        /// 商家Key
        /// </summary>
        public string MerchKey { get; set; }

        /// <summary>
        /// 公众号的Open Id
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// 是否黑名单
        /// </summary>
        public int IsBlack { get; set; }

        /// <summary>
        /// 状态值
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 联合应用标识
        /// </summary>
        public string UnionAppId { get; set; }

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
        public SessionMember()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SessionMember(SerializationInfo info, StreamingContext context)
        {
            // Whichever of this constructor and GetObjectData runs first fills the cache; both
            // fill it the same way.
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                // Every public property must have a value stored under its name, so adding or
                // renaming a property breaks loading of sessions saved before.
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
                // Writes each public property, including MerchKey, OpenId and UnionAppId, under
                // its own name for the constructor to read back.
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
