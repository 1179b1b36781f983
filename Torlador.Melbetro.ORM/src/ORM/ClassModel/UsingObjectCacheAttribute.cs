using Torlador.Melbetro.ORM.BizModel;
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 利用对象缓存。
    /// 此特性用于类级别。实体使用此特性可以是服务化的对象实例。
    /// 此框架设计模式为单例模式的多例扩展模式，即在可控制的时间范围内，保证对于一个对象标识只实例化一次。
    /// 资源消耗最小化。
    /// </summary>
    public class UsingObjectCacheAttribute : Attribute
    {
        /// <summary>
        /// 对象缓存持续的时间，
        /// 经过此时长后，系统将清理掉此对象。
        /// </summary>
        public int DurationMinutes
        {
            get;
            private set;
        }


        /// <summary>
        /// 服务对象使用的主键成员名称。构造缓存的对象key值时使用
        /// </summary>
        public string CacheKeyMember
        {
            get;
            private set;
        } = "";

        /// <summary>
        /// 创建一个缓存对象对象
        /// </summary>
        /// <param name="durationMinutes">对象缓存时长</param>
        /// <param name="keyMember">对象缓存的键</param>
        public UsingObjectCacheAttribute(int durationMinutes, string keyMember = "Key")
        {
            // The unit is minutes; the attribute has no AttributeUsage, so its target is not
            // limited.
            DurationMinutes = durationMinutes;

            // Defaults to the member named "Key".
            CacheKeyMember = keyMember;
        }



    }
}
