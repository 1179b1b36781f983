/*
 * Keeps cache objects in an in-process MemoryCache under keys made of the group, an underscore and
 * the lower-cased, trimmed object key. It can also record each stored key in a per-group queue or
 * stack for FIFO or LIFO retrieval. PutData wraps data in a new T and hands it to Put, which picks
 * sliding or absolute expiry. Get, GetData and Contains all look up by the same key format, and
 * Get also moves a sliding entry's ExpireAt forward. GetByFIFO and GetByLIFO drain keys from those
 * collections until one still resolves in the cache, then remove that entry from the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Provider;

public class MemoryCacheProvider<T>
    : BaseCacheProvider<T>, ICacheProvider<ICacheObject>, IService
    where T : IObject, ICacheObject, new()
{
    public override bool HasLog => false;

    public override bool HasTimer => true;

    public override CacheScopeType Scope { get; set; } = CacheScopeType.Local;

    /// <summary>
    /// Per-instance store; every lookup must rebuild the key exactly as Put does, or it misses.
    /// </summary>
    private MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
    /// <summary>
    /// Static, so it is shared by every provider with the same T; maps a group name to keys in put
    /// order. Keys are stored as given, not lower-cased, and Get normalises them on lookup.
    /// </summary>
    private static ConcurrentDictionary<string, ConcurrentQueue<string>> _queues = new ConcurrentDictionary<string, ConcurrentQueue<string>>();
    /// <summary>
    /// Static like the queues; maps a group name to keys with the most recently put on top.
    /// </summary>
    private static ConcurrentDictionary<string, ConcurrentStack<string>> _stacks = new ConcurrentDictionary<string, ConcurrentStack<string>>();

    public MemoryCacheProvider(ExtendAbility ability = ExtendAbility.None)
        : base(ability)
        { }

    /// <summary>
    /// 缓存组名(Put时记录)
    /// </summary>
    private ConcurrentDictionary<string, byte> _groups = new ConcurrentDictionary<string, byte>();

    /// <summary>
    /// 放置（更新）缓存对象：键为“组名_键名”，TimeSpan为正时滑动过期，否则在ExpireAt过期；
    /// 启用FIFO/LIFO时键名入队/入栈
    /// </summary>
    /// <param name="objs">缓存对象</param>
    protected override void Put(params T[] objs)
    {
        foreach (var obj in objs)
        {
            // Objects without a group are not cached, as in the core's provider.
            if (string.IsNullOrEmpty(obj.Group))
                continue;

            // A positive TimeSpan, such as five minutes, gives sliding expiry that each read
            // resets; zero or negative falls back to the absolute ExpireAt.
            var options = new MemoryCacheEntryOptions();
            if (obj.TimeSpan.Ticks > 0)
                options.SlidingExpiration = obj.TimeSpan;
            else
                options.AbsoluteExpiration = obj.ExpireAt;

            // Example: group Orders and key " A1 " are stored under Orders_a1; the group keeps its
            // case, so Orders and orders are separate.
            _cache.Set($"{obj.Group}_{obj.ObjectKey.ToLower().Trim()}", obj, options);
            // Records the group for GetAllChannels; the byte value is ignored and repeats are
            // no-ops. Nothing in this class removes names, so a group stays listed after its
            // entries expire.
            _groups.TryAdd(obj.Group, 0);

            // Putting the same key twice enqueues it twice; GetByFIFO later discards the second
            // copy once the entry is gone.
            if (this.FIFOEnable)
                _queues.GetOrAdd(obj.Group, _ => new ConcurrentQueue<string>()).Enqueue(obj.ObjectKey);
            if (this.LIFOEnable)
                _stacks.GetOrAdd(obj.Group, _ => new ConcurrentStack<string>()).Push(obj.ObjectKey);
        }
    }

    /// <summary>
    /// 获取全部缓存组名
    /// </summary>
    public override string[] GetAllChannels()
    {
        // Snapshot of the group names seen by Put, in no guaranteed order.
        return _groups.Keys.ToArray();
    }

    /// <summary>
    /// 清除指定频道内的所有缓存数据
    /// </summary>
    /// <param name="group">频道名</param>
    /// <exception cref="ArgumentNullException">频道名不能为空</exception>
    public override void Clear(string group)
    {
        if (string.IsNullOrEmpty(group))
            throw new ArgumentNullException(nameof(group), $"在{nameof(MemoryCacheProvider<T>)}.{nameof(Clear)}中");

        // Each item GetList returns for the group is removed by rebuilding its Put key.
        var arry = this.GetList(group);
        this.LogDebug(MetaCodes.Debug_CacheManage, $"清除缓存组({group}):{arry.Length}个对象");
        foreach (var item in arry)
        {
            var key = $"{item.Group}_{item.ObjectKey.ToLower().Trim()}";
            if (_cache.Get(key) is not null)
                _cache.Remove(key);
        }
    }

    /// <summary>
    /// 根据频道名、键值获取缓存数据内容
    /// </summary>
    /// <typeparam name="TData">数据类型</typeparam>
    /// <param name="group">频道名</param>
    /// <param name="key">键值</param>
    /// <returns>缓存的数据内容</returns>
    /// <exception cref="ArgumentNullException">频道名、键值都不能为空</exception>
    public override TData? GetData<TData>(string group, string key) where TData : default
    {
        if (string.IsNullOrEmpty(group))
            throw new ArgumentNullException(nameof(group), $"{nameof(MemoryCacheProvider<T>)}方法参数");

        if (string.IsNullOrEmpty(key))
            throw new ArgumentNullException(nameof(key), $"{nameof(MemoryCacheProvider<T>)}方法参数");

        // Goes through Get, so reading a sliding entry's data also extends its ExpireAt; a miss
        // yields the default of TData.
        var info = this.Get(group, key);
        if (info is not null)
            return info.GetData<TData>(false);

        return default;
    }

    /// <summary>
    /// 获取指定频道的所有缓存数据
    /// </summary>
    /// <param name="group">频道名称</param>
    /// <returns>指定频道的所有缓存对象数组</returns>
    /// <exception cref="ArgumentNullException">频道名参数不允许为空</exception>
    public override T[] GetList(string group)
    {
        // The whitespace test already covers empty, so a null, empty or blank group throws.
        if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            throw new ArgumentNullException(nameof(group), $"HttpRuntimeCacheService的{nameof(GetList)}方法参数");

        List<T> list = [];

        // The group check runs, the entry count is printed to the console, and an empty array is
        // returned.
        Console.WriteLine("MemoryCacheProvider不支持GetList方法，当前缓存中记录数为：" + _cache.Count);

        return list.ToArray();
    }

    /// <summary>
    /// 根据频道名及缓存键值获取缓存数据的存储对象
    /// </summary>
    /// <param name="group">频道名</param>
    /// <param name="key">键值</param>
    /// <returns>数据的存储对象</returns>
    /// <exception cref="ArgumentNullException">频道名、缓存键值都不能为空</exception>
    public override T? Get(string group, string key)
    {
        if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            throw new ArgumentNullException(nameof(group), $"MemoryCacheProvider的{nameof(Get)}方法参数不允许为空");
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            throw new ArgumentNullException(nameof(key), $"MemoryCacheProvider的{nameof(Get)}方法参数不允许为空");

        // Only the key is lower-cased and trimmed, matching Put.
        var result = _cache.Get<T>($"{group}_{key.ToLower().Trim()}");
        if (result is not null)
        {
            // Keeps the object's own ExpireAt in step with the sliding window that MemoryCache
            // resets on this read; for example, a ten-minute TimeSpan read at 12:00 gives ExpireAt
            // 12:10. Absolute entries are left unchanged.
            if (result.TimeSpan.Ticks > 0)
            {
                result.ExpireAt = DateTime.Now.Add(result.TimeSpan);
                ServicesContainer.GetService<ILogService>().Debug(MetaCodes.Debug_CacheManage, $"延时缓存数据({key}),有效时间至：{result.ExpireAt:yyyy-MM-dd HH:mm:ss}。");
            }
        }

        return result;
    }

    /// <summary>
    /// 存储缓存数据（限定缓存数据的过期时间系统精确控制数据的过期）
    /// </summary>
    /// <typeparam name="TData">数据类型</typeparam>
    /// <param name="group">数据分组</param>
    /// <param name="key">数据标识</param>
    /// <param name="data">数据存储对象</param>
    /// <param name="expireAt">系统控制过期的时间</param>
    /// <param name="description">描述</param>
    public override void PutData<TData>(string group, string key, TData data, DateTime expireAt, string description = "")
    {
        // TimeSpan is not set here, so Put uses absolute expiry at expireAt as long as T's default
        // TimeSpan has no positive ticks.
        var info = new T
        {
            ObjectKey = key,
            ExpireAt = expireAt,
            Group = group,
            Description = description
        };

        info.SetData(data);

        // Put skips an object whose group is null or empty, so nothing is stored in that case.
        this.Put(info);
    }

    /// <summary>
    /// 存储缓存数据（限定缓存数据的过期时间自动失效）
    /// </summary>
    /// <typeparam name="TData">数据类型</typeparam>
    /// <param name="group">数据分组</param>
    /// <param name="key">数据标识</param>
    /// <param name="data">数据存储对象</param>
    /// <param name="timeSpan">过期的时间间隔</param>
    /// <param name="description">描述</param>
    public override void PutData<TData>(string group, string key, TData data, TimeSpan timeSpan, string description = "")
    {
        // ExpireAt is not set here; with a positive timeSpan, Put chooses sliding expiry and Get
        // later derives ExpireAt from it.
        var info = new T
        {
            ObjectKey = key,
            TimeSpan = timeSpan,
            Group = group,
            Description = description
        };

        info.SetData(data);

        this.Put(info);
    }

    /// <summary>
    /// 判断缓存键值是否存在
    /// </summary>
    /// <param name="group">频道</param>
    /// <param name="key">判断缓存对象是否存在</param>
    /// <returns>存在返回True，否则返回False</returns>
    /// <exception cref="ArgumentNullException">频道名、缓存键值都不能为空</exception>
    public override bool Contains(string group, string key)
    {
        if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            throw new ArgumentNullException(nameof(group), $"HttpRuntimeCacheService的{nameof(Contains)}方法参数");
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            throw new ArgumentNullException(nameof(key), $"HttpRuntimeCacheService的{nameof(Contains)}方法参数");

        // Uses Get, so checking a sliding entry also extends its recorded ExpireAt.
        return this.Get(group, key) is not null;
    }

    /// <summary>
    /// 按群组和键名移除缓存中的数据对象
    /// </summary>
    /// <param name="group">频道名</param>
    /// <param name="key">缓存键值</param>
    /// <exception cref="ArgumentNullException">频道名，缓存键名都不能为空</exception>
    public override void Remove(string group, string key)
    {
        if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            throw new ArgumentNullException(nameof(group), $"HttpRuntimeCacheService的{nameof(Remove)}方法参数");
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            throw new ArgumentNullException(nameof(key), $"HttpRuntimeCacheService的{nameof(Remove)}方法参数");

        // Same key format as Put: group unchanged, key lower-cased and trimmed.
        var cacheKey = group + "_" + key.ToLower().Trim();

        // The key stays in the group's queue or stack, and GetByFIFO or GetByLIFO skip it later
        // because the lookup misses. A warning is logged below when such a collection exists for
        // the group.
        _cache.Remove(cacheKey);

        //enable FIFO and LIFO
        if (this.FIFOEnable)
        {
            ConcurrentQueue<string>? q = null;
            if (_queues.ContainsKey(group))
                q = _queues[group];

            if (q is not null)
                this.LogWarn(MetaCodes.CacheNotSuggestionOperation, "Remove", "Poll", "使用队列功能时，应该使用Poll获取缓存数据");
        }

        if (this.LIFOEnable)
        {
            ConcurrentStack<string>? k = null;
            if (_stacks.ContainsKey(group))
                k = _stacks[group];

            if (k is not null)
                this.LogWarn(MetaCodes.CacheNotSuggestionOperation, "Remove", "Pop", "使用堆栈功能时，应该使用Pop获取缓存数据");
        }
    }

    /// <summary>
    /// Removes only the cache entry for an object, leaving queues and stacks untouched and logging
    /// nothing; used after FIFO or LIFO retrieval and by RemoveExpired.
    /// </summary>
    private void Remove(string group, T obj)
    {
        var key = group + "_" + obj.ObjectKey.ToLower().Trim();
        _cache.Remove(key);
    }

    /// <summary>
    /// 清除指定频道、到期时间点的所有数据
    /// </summary>
    /// <param name="channel">频道名。</param>
    /// <param name="now">时间点。</param>
    public override void RemoveExpired(string channel, DateTime now)
    {
        // Strict less-than: an entry whose ExpireAt equals now is kept.
        var list = this.GetList(channel).Where(p => p.ExpireAt < now).ToArray();
        foreach (var item in list)
            this.Remove(channel, item);
    }

    private void OnRemoveCallBack(string key, object? value, string reason)
    {
        var info = (T?)value;
        if (info is null)
            return;

        this.LogInfo(MetaCodes.Info_CacheManage, $"清除缓存组（{info.Group}）对象({key})，原因：{reason}（清除时间：{DateTime.Now:yyyy-MM-dd HH:mm:ss}，有效时间至：{info.ExpireAt:yyyy-MM-dd HH:mm:ss}）。");

        if (info.ExpireAt > DateTime.Now)
        {
            this.Put(info);
            this.LogInfo(MetaCodes.Info_CacheManage, $"对象({key})重新载入缓存组（{info.Group}），有效时间至：{info.ExpireAt:yyyy-MM-dd HH:mm:ss}。");
        }
    }

    private void OnUpdateCallBack(string key, string reason)
    {
        var info = _cache.Get<T>(key);
        this.LogInfo(MetaCodes.Info_CacheManage, $"修改缓存组（{info!.Group}）对象({key})，原因：{reason}（修改时间：{DateTime.Now:yyyy-MM-dd HH:mm:ss}，有效时间至：{info.ExpireAt:yyyy-MM-dd HH:mm:ss}）。");
    }

    /// <summary>
    /// Explicit interface members expose the typed results as ICacheObject by delegating to the
    /// public overloads.
    /// </summary>
    ICacheObject[] ICacheProvider<ICacheObject>.GetList(string group)
        => this.GetList(group).Select(item => (ICacheObject)item).ToArray();

    ICacheObject? ICacheProvider<ICacheObject>.Get(string group, string key)
        => this.Get(group, key);

    ICacheObject? ICacheProvider<ICacheObject>.GetByFIFO(string channel)
        => this.GetByFIFO(channel);

    ICacheObject? ICacheProvider<ICacheObject>.GetByLIFO(string channel)
        => this.GetByLIFO(channel);

    public override T? GetByFIFO(string channel)
    {
        // With FIFO disabled, or no queue ever created for the channel, returns default without
        // touching the cache.
        if (!this.FIFOEnable)
            return default;

        if (!_queues.ContainsKey(channel))
            return default;

        var q = _queues[channel];
        var key = "";
        T? result = default;
        // Dequeues until a key still resolves, dropping keys whose entries expired or were removed
        // along the way. Example: for queue [a, b] with a expired, this returns b and leaves the
        // queue empty.
        while (q.TryDequeue(out key))
        {
            if (!string.IsNullOrEmpty(key))
            {
                result = this.Get(channel, key);
                if (result is not null)
                    break;
            }
        }

        // The key is consumed by the dequeue and the entry by this removal, so the same object is
        // not found again unless it is put again.
        if (result is not null)
            this.Remove(channel, result);

        return result;
    }

    public override TData? GetDataByFIFO<TData>(string channel) where TData : default
    {
        // Null from GetByFIFO becomes the default of TData; otherwise the stored data is read
        // back.
        var info = GetByFIFO(channel);
        if (info is null)
            return default;

        return info.GetData<TData>(false);
    }

    public override T? GetByLIFO(string channel)
    {
        // With LIFO disabled, or no stack for the channel, returns default.
        if (!this.LIFOEnable)
            return default;

        if (!_stacks.ContainsKey(channel))
            return default;

        var q = _stacks[channel];
        var key = "";
        T? result = default;
        // Same draining as GetByFIFO but newest key first: with a pushed before b and both live,
        // this returns b and leaves a on the stack.
        while (q.TryPop(out key))
        {
            if (!string.IsNullOrEmpty(key))
            {
                result = this.Get(channel, key);
                if (result is not null)
                    break;
            }
        }

        // Removing the hit from the cache keeps a later Get or GetByLIFO from returning it again.
        if (result is not null)
            this.Remove(channel, result);

        return result;
    }

    public override TData? GetDataByLIFO<TData>(string channel) where TData : default
    {
        // Null from GetByLIFO becomes the default of TData.
        var info = GetByLIFO(channel);
        if (info is null)
            return default;

        return info.GetData<TData>(false);
    }
}
