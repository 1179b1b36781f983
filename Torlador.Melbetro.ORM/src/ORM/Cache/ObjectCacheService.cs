/*
 * Caches domain objects in an ICacheProvider, using the full name of the object's compile-time
 * type as the channel and the object's Key as the entry key. Instances built without arguments
 * share the static in-memory DefaultProvider, so they all see the same entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Cache;

namespace Torlador.Melbetro.ORM.Cache;

/// <summary>
/// 领域对象缓存服务
/// </summary>
public class ObjectCacheService : BaseService, IObjectCacheService
{
    /// <summary>
    /// 默认缓存提供程序
    /// </summary>
    public static ICacheProvider<ICacheObject> DefaultProvider { get; private set; }
        = new MemoryCacheProvider<CacheObject>(ExtendAbility.None);

    /// <summary>
    /// 服务的生命周期范围
    /// </summary>
    public override ServiceLifeScope LifeScope
    {
        get
        {
            return ServiceLifeScope.Sington;
        }
    }

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    /// <summary>
    /// 领域对象缓存
    /// </summary>
    private ICacheProvider<ICacheObject> Provider { get; set; }

    /// <summary>
    /// 构造方法，默认使用静态的缓存提供程序
    /// </summary>
    public ObjectCacheService():this(DefaultProvider)
    {
    }

    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="provider">指定新的缓存提供程序</param>
    public ObjectCacheService(ICacheProvider<ICacheObject> provider)
        : base(false)
    {
        this.Provider = provider;
    }

    /// <summary>
    /// 检查缓存中是否有数据对象
    /// </summary>
    /// <typeparam name="TData">数据类型</typeparam>
    public bool Contains<TData>(TData data) where TData: IOperation
    {
        // The channel comes from TData, not from the runtime type. An object stored through a
        // derived type is therefore not found when checked through its base type, and the reverse
        // also holds.
        return Provider.Contains(typeof(TData).FullName!, data.Key);
    }

    /// <summary>
    /// 缓存数据
    /// </summary>
    /// <typeparam name="TData">数据类型</typeparam>
    /// <param name="data">数据对象</param>
    /// <param name="expireAt">过期时间</param>
    public void PutData<TData>(TData data, DateTime expireAt) where TData: IOperation
    {
        Provider.PutData(typeof(TData).FullName!, data.Key, data, expireAt, "对象缓存");       
    }
    /// <summary>
    /// 将对象放入缓存
    /// </summary>
    public void PutData<TData>(TData data, TimeSpan timeSpan) where TData : IOperation
    {
            Provider.PutData<TData>(typeof(TData).FullName!, data.Key, data, timeSpan,"对象缓存");
    }


    /// <summary>
    /// 从缓存中取数据
    /// </summary>
    /// <typeparam name="TData">数据的类型</typeparam>
    /// <returns>数据,当缓存中没有时返回null</returns>
    public TData? GetData<TData>(string key) where TData:IOperation
    {
        // Unlike the other members, this takes the key directly, so reading back needs the same
        // TData and the same Key value that were used when putting.
        return Provider.GetData<TData>(typeof(TData).FullName!, key);
    }
    /// <summary>
    /// 在返回中移除对象
    /// </summary>
    public void Remove<TData>(TData data) where TData:IOperation
    {
        Provider.Remove(typeof(TData).FullName!, data.Key);
    }

    /// <summary>
    /// 清除缓存
    /// </summary>
    /// <typeparam name="TData">数据类型</typeparam>
    public void Clear<TData>() where TData:IOperation
    {
         Provider.Clear(typeof(TData).FullName!);
    }

    /// <summary>
    /// 清除所有缓存
    /// </summary>
    public void ClearAll()
    {
        var lst = Provider.GetAllChannels();
        // Clears channel by channel, so every type's entries in this provider are removed,
        // including entries put by other instances that share the provider.
        foreach(var item in lst)
        {
            Provider.Clear(item);
        }
    }
}
