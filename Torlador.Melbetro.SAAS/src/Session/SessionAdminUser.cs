using System;
using System.Reflection;
using Torlador.Melbetro.ORM.BizModel;
using System.Runtime.Serialization;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Session
{
    /// <summary>
    /// 后台管理用户终端用户会话的数据
    /// </summary>
    [Serializable]
    sealed class SessionAdminUser : ISessionAdminUser, ISerializable
    {
        /// <summary>
        /// The property list is shared by every instance and is rebuilt by reflection on first use.
        /// </summary>
        [NonSerialized]
        static PropertyInfo[] _list;//进行缓存

        #region ISessionAdminUser接口实现
        /// <summary>
        /// 用户Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Key值
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        public string NickName { get; set; }
        string ISessionData.Nickname => NickName;

        /// <summary>
        /// 角色Id
        /// </summary>
        public long RoleId { get; set; }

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
        public SessionAdminUser()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SessionAdminUser(SerializationInfo info, StreamingContext context)
        {
            // The cache may first be filled here or in GetObjectData, whichever runs first; both
            // fill it the same way.
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            // Every public property is read back by name, so each name written by GetObjectData
            // must be present; an added or renamed property makes older serialized data fail to
            // load.
            foreach (var p in _list)
            {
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
                // Every public property is written under its own name, the same set the
                // constructor reads back.
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
