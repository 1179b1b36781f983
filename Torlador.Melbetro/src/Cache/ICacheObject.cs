using System;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 缓存对象
    /// </summary>
    public interface ICacheObject
    {
        /// <summary>
        /// 缓存对象的key值
        /// </summary>
        string ObjectKey { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        DateTime ExpireAt { get; set; }

        /// <summary>
        /// 时间间隔
        /// </summary>
        TimeSpan TimeSpan { get; set; }

        /// <summary>
        /// 缓存时长（毫秒）
        /// </summary>
        int Duration { get;}

        /// <summary>
        /// 缓存分类
        /// </summary>
        string Group { get; set; }

        /// <summary>
        /// 存储主机
        /// </summary>
        string Host { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        string DataType { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// 获取缓存内容
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="checkType">检查数据类型的有效性（严格检查数值类型）:
        /// <para> False: 不检查</para>
        /// <para> True:  检查类型的严格匹配</para>
        /// <para class="en">False: no check </para>
        /// <para class="en">True: check that the type strictly matches </para>
        /// </param>
        /// <returns></returns>
        T GetData<T>(bool checkType = false);

        /// <summary>
        /// 获取缓存内容
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        bool TryGetData<T>(out T data, bool checkType = false);

        /// <summary>
        /// 设置缓存内容
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        void SetData<T>(T data);
    }
}
