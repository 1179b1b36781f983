/*
 * Stores cache entries as database rows of T, grouped by channel name in the Group column and
 * keyed by ObjectKey, through the IMyType<T> helper and the injected IDBSession. Each write looks
 * up any existing row and then saves it. If the entry expires before MaxExpireAt, the write also
 * schedules a delete on the session under the name channel_key. Remove drops a timer under the
 * same name, so an explicit removal cancels the pending timed one. The database calls pass the
 * lowercased channel name, the same value InitialTableAndViewAsync prepares. FIFO and LIFO reads
 * take the oldest or newest row by CreateTime and then delete it, so a channel can act as a queue
 * or a stack.
 */
using System;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Provider;
using System.Linq.Expressions;
using Torlador.Melbetro.DBServices;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.ORM.BizModel;
using System.Threading.Tasks;

namespace Torlador.Melbetro.ORM.Provider
{
    /// <summary>
    /// 数据库缓存提供程序
    /// </summary>
    public class DBMemoryCacheProvider<T> : BaseCacheProvider<T>, IDBMemoryCacheProvider where T : DBMemoryCacheObject, ICacheObject, new()
    {
        /// <summary>
        /// 初始化作用域参数为Database
        /// </summary>
        public DBMemoryCacheProvider(IDBSession dbSession, ExtendAbility ability = ExtendAbility.None)
            : base(ability)
        {
            _dbSession = dbSession;
            // The token joins the hash of T's full name with the session's hash, so providers for
            // the same entry type on different sessions normally get different tokens.
            this.Token = typeof(T).FullName.GetHashCode().ToString() + "-" + dbSession.GetHashCode();
            _myType = MyType.CacheSystemTypeInLocal<T>();
        }

        /// <summary>
        /// Every query, save and scheduled delete below runs against this one session, fixed at
        /// construction.
        /// </summary>
        private IDBSession _dbSession;
        /// <summary>
        /// Helper for T that all reads, writes, operators and table setup go through.
        /// </summary>
        private IMyType<T> _myType;

        public override ServiceLifeScope LifeScope
        {
            get
            {
                // The service is declared with the Sington scope, so callers share one provider
                // per registration rather than creating one per use.
                return ServiceLifeScope.Sington;
            }
        }

        /// <summary>
        /// 作用域类型
        /// </summary>
        public override CacheScopeType Scope 
        { 
            get;
            set; 
        } = CacheScopeType.ApplicationInner;

        /// <summary>
        /// 是否含有日志
        /// </summary>
        public override bool HasLog
        {
            get { return false; }
        }

        /// <summary>
        /// 是否具有计时器
        /// </summary>
        public override bool HasTimer
        {
            // Reports true because the put methods schedule delete timers on the session.
            get { return true; }
        }

        public IDBSession DBSession
        {
            get { return _dbSession; }
        }

        /// <summary>
        /// 获取缓存数据
        /// </summary>
        /// <typeparam name="TData">对象类</typeparam>
        /// <param name="channelName">通道名称</param>
        /// <param name="key">缓存键</param>
        /// <returns></returns>
        public override TData GetData<TData>(string channelName, string key)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));
            // Oversized keys are rejected before any query runs, with the same length check used
            // by the other public methods.
            if (key.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                throw new ArgumentException($"参数{nameof(key)}长度不能超过60。");

            #endregion

            // The predicate compares Group with the channel name in its given case. The last
            // argument is the lowercased name, so "Orders" and "orders" share that argument but
            // still match different rows.
            T obj = _myType.GetObject(
                _dbSession,
                null,
                cacheObj => cacheObj.Group == channelName && cacheObj.ObjectKey == key,
                channelName.ToLower());

            // Expired rows can still exist until their scheduled delete runs, so they are treated
            // as a miss here. For example, ExpireAt 10:00:00 read at 10:00:01 returns
            // default(TData).
            if (obj == null || obj.ExpireAt < DateTime.Now)
                return default(TData);
            else
                return obj.GetData<TData>(false);
        }

        /// <summary>
        /// 获取所有通道名
        /// </summary>
        /// <returns></returns>
        public override string[] GetAllChannels()
        {
            // Always returns an empty array; channels are not enumerated from storage.
            return new string[] { };
        }

        /// <summary>
        /// 获取一个队列
        /// </summary>
        /// <param name="channelName">通道命名</param>
        public override T[] GetList(string channelName)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));

            #endregion

            // Returns every row of the channel, newest CreateTime first, including rows that have
            // passed ExpireAt but not yet been deleted.
            return _myType.GetObjects(
                _dbSession,
                null,
                cacheObj => cacheObj.Group == channelName,
                cacheObj => cacheObj.CreateTime,
                SortType.DESC,
                channelName.ToLower());
        }

        /// <summary>
        /// 通过一个Key获取一个Cache语
        /// </summary>
        /// <param name="channelName">通道命名</param>
        /// <param name="objectKey">Key</param>
        public override T Get(string channelName, string objectKey)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (string.IsNullOrEmpty(objectKey))
                throw new ArgumentNullException(nameof(objectKey));
            if (objectKey.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                throw new ArgumentException($"参数{nameof(objectKey)}长度不能超过60。");

            #endregion

            // The helper's in-memory lookup is tried first, by objectKey alone with no channel
            // filter. The database is queried only when that returns null. Neither path checks
            // ExpireAt.
            T obj = _myType.GetObjectFromCache(objectKey);

            if (obj == null)
            {
                obj = _myType.GetObject(
                _dbSession,
                null,
                p => p.ObjectKey == objectKey && p.Group == channelName,
                channelName.ToLower());
            }
            return obj;
        }

        /// <summary>
        /// 将多个缓存投放进内存
        /// </summary>
        /// <param name="objs"></param>
        protected override void Put(params T[] objs)
        {
            // Null items are skipped. Items with an empty Group are also skipped, without being
            // saved.
            foreach (T o in objs)
            {
                if (o != null)
                {
                    // The length check runs before the Group check, so an oversized key throws
                    // even for an item that would otherwise be skipped.
                    if (o.ObjectKey.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                        throw new ArgumentException($"属性{nameof(o.ObjectKey)}长度不能超过60。");
                    if (!string.IsNullOrEmpty(o.Group))
                    {
                        T oldObj = _myType.GetObject(
                            _dbSession,
                            null,
                            p => p.Group == o.Group && p.ObjectKey == o.ObjectKey,
                            o.Group.ToLower());
                        // A row already holding this Group and ObjectKey under a different Key is
                        // left alone, and the new item is dropped rather than overwriting it.
                        if (oldObj != null && oldObj.Key != o.Key)
                            continue;
                        // Items already past ExpireAt are not stored.
                        if (o.ExpireAt < DateTime.Now)
                            continue;
                        _myType.SaveObject(_dbSession, null, o, null, true);
                        // Entries at or beyond MaxExpireAt get no timer, so they stay until they
                        // are removed or cleared.
                        if (o.ExpireAt < MaxExpireAt)
                        {
                            // The timer is named Group_ObjectKey, matching what Remove drops. It
                            // deletes only rows whose ExpireAt is under this expiry plus one
                            // second. So if the key is saved again with a later expiry (10:00
                            // first, then 11:00), the 10:00 timer finds nothing to delete.
                            _myType
                                .GetDBOperator(_dbSession, o.Group.ToLower(), o.Group + "_" + o.ObjectKey)
                                .Delete()
                                .Where(p => p.ObjectKey == o.ObjectKey && p.ExpireAt < o.ExpireAt.AddMilliseconds(1000))
                                .ExecuteAt(new TimerSchedule(o.ExpireAt));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将一个数据放进内存
        /// </summary>
        /// <param name="channelName">通道命名</param>
        /// <param name="key">Key</param>
        /// <param name="data">数据</param>
        /// <param name="expireAt">过期日期</param>
        public override void PutData<TData>(string channelName, string key, TData data, DateTime expireAt, string description = "")
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (key.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                throw new ArgumentException($"参数{nameof(key)}长度不能超过60。");
            // A past expiry returns silently, without storing anything or touching an existing
            // row.
            if (expireAt < DateTime.Now)
            {
                return;
            }
            #endregion

            // Upsert: the existing row is reused and marked Update, otherwise a new row is built
            // and marked New. The state tells SaveObject whether to insert or update.
            T obj = _myType.GetObject(
                    _dbSession,
                    null,
                    cacheObj => cacheObj.Group == channelName && cacheObj.ObjectKey == key,
                    channelName.ToLower());
            //获取或新增后处理
            if (obj == null)
            {
                obj = new T();
                obj.Group = channelName;
                obj.ObjectKey = key;
                obj.SetState(ObjectStateType.New);
            }
            else
            {
                obj.SetState(ObjectStateType.Update);
            }
            obj.SetData<TData>(data);
            obj.ExpireAt = expireAt;
            obj.Description = description;
            // Remark records the serialized length. A null DataStream counts as 0, giving
            // "DataLength:0".
            obj.Remark = "DataLength:" + (obj.DataStream ?? "").Length;
            _myType.SaveObject(_dbSession, null, obj, null, true);
            // The scheduled delete matches by the row's Key and the one-second expiry bound. A
            // later PutData that extends expiry leaves the row alone when this earlier timer
            // fires.
            if (obj.ExpireAt < MaxExpireAt)
            {
                _myType
                    .GetDBOperator(_dbSession, channelName.ToLower(), channelName + "_" + obj.ObjectKey)
                    .Delete()
                    .Where(p => p.Key == obj.Key && p.ExpireAt < obj.ExpireAt.AddMilliseconds(1000))
                    .ExecuteAt(new TimerSchedule(expireAt));
            }
        }

        /// <summary>
        /// 将一个数据放进内存
        /// </summary>
        /// <param name="channelName">通道命名</param>
        /// <param name="key">Key</param>
        /// <param name="data">数据</param>
        /// <param name="timeSpan">缓存时长</param>
        public override void PutData<TData>(string channelName, string key, TData data, TimeSpan timeSpan, string description = "")
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (key.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                throw new ArgumentException($"参数{nameof(key)}长度不能超过60。");
            // Zero or negative durations return without storing anything.
            if (timeSpan.Ticks == 0 || timeSpan.Ticks < 0)
            {
                return;
            }

            #endregion

            T obj = _myType.GetObject(
                    _dbSession,
                    null,
                    cacheObj => cacheObj.Group == channelName && cacheObj.ObjectKey == key,
                    channelName.ToLower());

            if (obj == null)
            {
                obj = new T();
                obj.Group = channelName;
                obj.ObjectKey = key;
                obj.SetState(ObjectStateType.New);
            }
            else
            {
                obj.SetState(ObjectStateType.Update);
            }
            obj.SetData<TData>(data);
            // The duration is stored alongside the absolute expiry. For example, a 30-minute span
            // put at 09:00 gives ExpireAt 09:30, and the delete timer fires at 09:30.
            obj.TimeSpan = timeSpan;
            obj.ExpireAt = DateTime.Now.Add(timeSpan);
            obj.Description = description;
            obj.Remark = "DataLength:" + (obj.DataStream ?? "").Length;
            _myType.SaveObject(_dbSession, null, obj, null, true);
            if (obj.ExpireAt < MaxExpireAt)
            {
                // Same timer naming and one-second match window as the DateTime overload, but
                // scheduled at the computed ExpireAt.
                _myType
                    .GetDBOperator(_dbSession, channelName.ToLower(), channelName + "_" + obj.ObjectKey)
                    .Delete()
                    .Where(p => p.Key == obj.Key && p.ExpireAt < obj.ExpireAt.AddMilliseconds(1000))
                    .ExecuteAt(new TimerSchedule(obj.ExpireAt));
            }
        }

        /// <summary>
        /// 是否已缓存有数据
        /// </summary>
        /// <param name="channelName">通道命名</param>
        /// <param name="key">Key</param>
        /// <returns></returns>
        public override bool Contains(string channelName, string key)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));
            if (key.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                throw new ArgumentException($"参数{nameof(key)}长度不能超过60。");

            #endregion
            // Reports whether a row exists, without checking ExpireAt. An expired row still counts
            // until its delete timer, RemoveExpired, Remove or Clear deletes it.
            return _myType.GetObject(
                    _dbSession,
                    null,
                    cacheObj => cacheObj.Group == channelName && cacheObj.ObjectKey == key,
                    channelName.ToLower()) != null;
        }

        /// <summary>
        /// 移除指定通道中的指定键缓存对象
        /// </summary>
        /// <param name="channelName">通道命名</param>
        /// <param name="key">Key</param>
        public override void Remove(string channelName, string key)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));
            if (key.Length > DBMemoryCacheObject.ObjectKeyMaxLength)
                throw new ArgumentException($"参数{nameof(key)}长度不能超过60。");

            #endregion
            // The row is deleted immediately with Execute. The timer name channel_key is built the
            // same way as when the entry was put, so the next line cancels that entry's pending
            // timed delete.
            _myType
               .GetDBOperator(_dbSession, channelName.ToLower(), channelName + "_" + key)
               .Delete()
               .Where(p => p.Group == channelName && p.ObjectKey == key)
               .Execute<int>(0);
            _dbSession.DropTimer(channelName + "_" + key);
        }

        /// <summary>
        /// 移除所有过期的对象
        /// </summary>
        /// <param name="channelName">通道命名</param>
        /// <param name="now"></param>
        public override void RemoveExpired(string channelName, DateTime now)
        {
            // The expired rows are read before the delete runs, because their ObjectKeys are
            // needed afterwards to drop their timers and cannot be listed once the rows are gone.
            // There is no argument check here, unlike the other public methods.
            T[] objects = _myType.GetObjects(
                    _dbSession,
                    null,
                    p => p.Group == channelName && p.ExpireAt < now,
                    channelName.ToLower());

            // The operator is named with the channel alone. This is the same pattern Clear uses,
            // and distinct from the per-key timer names.
            _myType
                .GetDBOperator(_dbSession, channelName.ToLower(), channelName)
                .Delete()
                .Where(p => p.Group == channelName && p.ExpireAt < now)
                .Execute<int>(0);

            // Each removed key's pending timer is dropped, so it does not fire later against a key
            // that might have been reused.
            foreach (T o in objects)
            {
                _dbSession.DropTimer(channelName + "_" + o.ObjectKey);
            }
        }

        /// <summary>
        /// 清除指定通道中的所有缓存
        /// </summary>
        /// <param name="channelName">通道命名</param>
        public override void Clear(string channelName)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            #endregion

            // Deletes every row in the channel at once, regardless of expiry.
            _myType
               .GetDBOperator(_dbSession, channelName.ToLower(), channelName)
               .Delete()
               .Where(p => p.Group == channelName)
               .Execute<int>(0);
        }

        /// <summary>
        /// Explicit interface members forward to the typed methods, so callers holding
        /// ICacheProvider&lt;ICacheObject&gt; get the same validation and behavior.
        /// </summary>
        ICacheObject[] ICacheProvider<ICacheObject>.GetList(string channelName)
        {
            return GetList(channelName);
        }

        ICacheObject ICacheProvider<ICacheObject>.Get(string channelName, string key)
        {
            return Get(channelName, key);
        }

        ICacheObject ICacheProvider<ICacheObject>.GetByFIFO(string channelName)
        {
            return GetByFIFO(channelName);
        }

        /// <summary>
        /// 执行FIFO全关联队列 FIFO
        /// </summary>
        /// <param name="channelName">通道命名</param>
        public override T GetByFIFO(string channelName)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));

            #endregion

            // Reads the channel by CreateTime ascending and asks for a single row, so the oldest
            // entry comes first. The row is not filtered by ExpireAt.
            T[] objects = _myType.GetObjects(
                    _dbSession,
                    null,
                    obj => obj.Group == channelName,
                    obj => obj.CreateTime,
                    SortType.ASC,
                    1,
                    0,
                    channelName.ToLower());

            // The entry is removed through Remove, which also cancels its timer, before being
            // returned. The returned object is the copy read before the delete. An empty channel
            // yields default(T).
            if (objects.Length != 0)
            {
                Remove(channelName, objects[0].ObjectKey);
                return objects[0];
            }
            return default(T);
        }

        public override TData GetDataByFIFO<TData>(string channelName)
        {
            // Dequeues through GetByFIFO, so reading the data also deletes the row. A null result
            // becomes default(TData) before any deserialization.
            T obj = GetByFIFO(channelName);
            if (obj == null)
            {
                return default(TData);
            }
            return obj.GetData<TData>(false);
        }

        ICacheObject ICacheProvider<ICacheObject>.GetByLIFO(string channelName)
        {
            return GetByLIFO(channelName);
        }

        /// <summary>
        /// 执行LIFO全关联队列 先取进，后出队列
        /// </summary>
        /// <param name="channelName">通道命名</param>
        public override T GetByLIFO(string channelName)
        {
            #region 参数判断

            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));

            #endregion

            // Same as GetByFIFO but sorted descending, so the newest entry by CreateTime is taken
            // and removed.
            T[] objects = _myType.GetObjects(
                    _dbSession,
                    null,
                    obj => obj.Group == channelName,
                    obj => obj.CreateTime,
                    SortType.DESC,
                    1,
                    0,
                    channelName.ToLower());

            if (objects.Length != 0)
            {
                Remove(channelName, objects[0].ObjectKey);
                return objects[0];
            }
            return default(T);
        }

        public override TData GetDataByLIFO<TData>(string channelName)
        {
            // Pops the newest entry through GetByLIFO and deserializes it with GetData(false),
            // returning default(TData) when the channel is empty.
            T obj = GetByLIFO(channelName);
            if (obj == null)
            {
                return default(TData);
            }
            else
                return obj.GetData<TData>(false);
        }

        /// <summary>
        /// 初始化数据表和视图
        /// </summary>
        /// <returns></returns>
        public async Task InitialTableAndViewAsync(string channelName, TableExistOperationType operationType = TableExistOperationType.AlterAndDropColumn)
        {
            // Prepares storage for one channel under its lowercased name, the same value the query
            // calls pass. By default it uses AlterAndDropColumn when the table already exists.
            await MyType.InitialTableOrViewAsync(this._dbSession, this._myType, operationType, channelName.ToLower());
        }
    }
}
