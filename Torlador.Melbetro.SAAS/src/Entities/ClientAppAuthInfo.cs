/*
 * Holds a client SDK application's authorization record as stored on the server, and serializes it
 * by hand. GetObjectData writes every public property under its own name, and the
 * SerializationInfo constructor reads each one back by the same name and type. Both paths share
 * one lazily filled static array of PropertyInfo, so the set of properties written and the set
 * read always match.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// 对客户端SDK应用程序授权信息（存放于服务端的授权信息）
    /// </summary>
    [Serializable]
    public class ClientAppAuthInfo : IRequestClientAppAuthorization
    {
        /// <summary>
        /// Filled from the runtime type of whichever instance serializes or deserializes first,
        /// then reused by all later instances.
        /// </summary>
        [NonSerialized]
        private static PropertyInfo[] _list = null;

        public string Key { get; set; }
        /// <summary>
        /// 租户号
        /// </summary>
        public long MerchId { get; set; }
        /// <summary>
        /// 联合应用编号、唯一的服务中心编号
        /// </summary>
        public string UnionAppId { get; set; }
        /// <summary>
        /// 授权类型
        /// </summary>
        public string AuthorizationType { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthorizationCode { get; set; }
        /// <summary>
        /// API接口使用级别
        /// </summary>
        public WebApi.ApiAccessLevel AccessLevel { get; set; }
        /// <summary>
        /// 有效期开始的时间时分
        /// </summary>
        public int StartTime { get; set; }
        /// <summary>
        /// 有效期结束的时间时分
        /// </summary>
        public int EndTime { get; set; }
        /// <summary>
        /// 验证授权的URL设置，格式：http://test.example,https://test.example/api/abc/test
        /// </summary>
        public string AuthAccessHost { get; set; }
        /// <summary>
        /// 是否验证客户端IP地址
        /// </summary>
        public bool CheckIp { get; set; }
        /// <summary>
        /// 授权的客户端IP地址，以英文逗号分隔
        /// </summary>
        public string IpList { get; set; }
        /// <summary>
        /// 是否需要验证控制器是否有权限
        /// </summary>
        public bool CheckController { get; set; }
        /// <summary>
        /// API授权列表设置，字典对象格式：{"Torlador.Melbetro.ApiMessage.AccountController":["Authorize","LoginIn"],"Torlador.Melbetro.PointMall.ApiPointMallModule.ActivityController":["GetListItems"]}
        /// </summary>
        public string ApiAuthList { get; set; }
        /// <summary>
        /// 状态信息：0-正常，-1-授权无效 -2-授权已过期 -3-未达有效期 -4-IP地址不在授权范围 -5-当前API无权限 -6-当前请求无权限 -7-授权码与注册码不匹配
        /// </summary>
        public int ResultStatus { get; set; }
        /// <summary>
        /// 序列化的settings配置项中记录的最后更新时间戳
        /// </summary>
        public long LastUpdateTime { get; set; }

        public ClientAppAuthInfo() : base() { }
        /// <summary>
        /// Each property must be present in info under its exact name: info.GetValue throws
        /// SerializationException for a missing name, so a stream written without one of these
        /// properties fails here.
        /// </summary>
        public ClientAppAuthInfo(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                p.SetValue(this, info.GetValue(p.Name, p.PropertyType));
            }
        }

        /// <summary>
        /// Writes values exactly as the getters return them, nulls included, keyed by property
        /// name; this is the contract the deserializing constructor above reads back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (_list == null)
            {
                _list = GetType().GetProperties();
            }
            foreach (var p in _list)
            {
                info.AddValue(p.Name, p.GetValue(this, null));
            }
        }
    }
}
