/*
 * Caches entity type descriptions (IMyType) under their full type names in a BaseCacheService
 * channel, FOR_MYTYPE by default. Two static dictionaries map a GUID and a type code to that full
 * name. Add writes the cache entry and both mappings; the GUID lookups accept either a full name
 * used directly as the cache key or a GUID resolved through the mapping. GetAll decodes every
 * cached entry back to IMyType, and GetAllDataView turns that list into a MonitorTable, which
 * GetMonitorInfo returns as the service's monitor data.
 */
using System;
using System.Collections.Generic;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.ORM.BizModel;
using System.Data;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.ORM.Cache
{
    public class MyTypeCacheService : BaseCacheService<CacheObject>, IMyTypeCacheService
    {
        /// <summary>
        /// 默认缓存提供程序
        /// </summary>
        public static ICacheProvider<ICacheObject> DefaultProvider { get; private set; } = 
            new MemoryCacheProvider<CacheObject>(ExtendAbility.None);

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
            // the cached types' data view: the type list routes (GetSchemaList) read it as a DataTable
            return (MonitorTable)GetAllDataView();
        }

        /// <summary>
        /// A DataTable that also implements IMonitorInfo, so the table can be returned from
        /// GetMonitorInfo. That cast holds because GetAllDataView always creates a MonitorTable.
        /// </summary>
        class MonitorTable : DataTable, IMonitorInfo { }
        /// <summary>
        /// 缓存类型
        /// </summary>
        public Type ProviderType => Provider?.GetType()!;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MyTypeCacheService(string channelName = "FOR_MYTYPE") : base(channelName)
        {
        }

        /// <summary>
        /// 将对象放入缓存
        /// </summary>
        /// <typeparam name="TData">数据对象类型</typeparam>
        /// <param name="key">存入的键</param>
        /// <param name="data">数据对象</param>
        /// <param name="expireAt">过期时间</param>
        public new void PutData<TData>(string key, TData data, DateTime expireAt)
        {
            // Only IMyType values are stored; any other data is dropped without notice. These
            // methods hide the base ones with new, so a call made through a base-class reference
            // skips this filter.
            if (data is IMyType)
                base.PutData(key, data, expireAt);
        }
        
        /// <summary>
        /// 将对象放入缓存
        /// </summary>
        public new void PutData<TData>(string key, TData data, TimeSpan timeSpan)
        {
            if (data is IMyType)
                base.PutData(key, data, timeSpan);
        }
        
        /// <summary>
        /// guid 与全名的映射
        /// </summary>
        static ConcurrentDictionary<string, string> _guid_mapping = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 后台代码与全名的映射
        /// </summary>
        static ConcurrentDictionary<string, string> _code_mapping = new ConcurrentDictionary<string, string>();

        void IMyTypeCacheService.Add(String guid, String fullName, IMyType myType)
        {
            // Types never expire, because the entry is put with DateTime.MaxValue. TryAdd keeps
            // the first full name for a GUID or code that is already mapped. The dictionaries are
            // static, so they are shared by every instance of this service.
            PutData(fullName, myType, DateTime.MaxValue);
            _guid_mapping.TryAdd(guid, fullName);
            _code_mapping.TryAdd(myType.Code, fullName);
        }

        IMyType IMyTypeCacheService.GetByGUID(String key)
        {

            // The key is tried first as a cache key itself, that is a full name, and only then as
            // a GUID through the mapping. The result is null when neither matches.
            if (this.Contains(key))
                return this.GetData<IMyType>(key);
            else if (_guid_mapping.ContainsKey(key))
            {
                var fullName = _guid_mapping[key];
                return this.GetData<IMyType>(fullName);
            }
            return null;

        }

        Boolean IMyTypeCacheService.ContainsByGUID(String guid)
        {
            // TryGetValue leaves fullName null for an unknown GUID, which yields false. A mapped
            // GUID whose entry has left the cache also yields false.
            _guid_mapping.TryGetValue(guid, out var fullName);
            if (string.IsNullOrEmpty(fullName)) return false;
            return this.Contains(fullName);
        }

        /// <summary>
        /// 依全文称从缓存中取对象类型
        /// </summary>
        /// <param name="fullName">类型的全称</param>
        /// <returns>IMyType对象</returns>
        IMyType IMyTypeCacheService.GetByFullName(String fullName)
        {
            return this.GetData<IMyType>(fullName);
        }
        /// <summary>
        /// 依全文称检查项是否存在
        /// </summary>
        /// <param name="fullName">类型的全称</param>
        Boolean IMyTypeCacheService.ContainsByFullName(String fullName)
        {
            return this.Contains(fullName);
        }

        void IMyTypeCacheService.RemoveByGUID(String key)
        {
            // Removes the key as given and, if it is a mapped GUID, the entry under its full name.
            // The GUID and code mappings themselves stay in place.
            this.Remove(key);
            if (_guid_mapping.ContainsKey(key))
            {
                var fullName = _guid_mapping[key];
                this.Remove(fullName);
            }
        }
        void IMyTypeCacheService.RemoveAll()
        {
            this.Clear();
        }

        IMyType[] IMyTypeCacheService.GetAll()
        {
            var rtns = new List<IMyType>();

            // An entry whose data does not come back as an IMyType yields null from GetData and is
            // skipped.
            var list = this.GetList();
            foreach (var item in list)
            {
                var end = item.GetData<IMyType>(false);
                if (end != null)
                    rtns.Add(end);
            }
            return rtns.ToArray();
        }

        /// <summary>
        /// 获取数据视图
        /// </summary>
        public DataTable GetAllDataView()
        {
            var types = (this as IMyTypeCacheService).GetAll();
            var dt = new MonitorTable();
            dt.Columns.Add("GUID");
            dt.Columns.Add("TypeName");
            dt.Columns.Add("TypeFullName");
            dt.Columns.Add("Constructor", typeof(Boolean));
            dt.Columns.Add("IsAbstract", typeof(bool));
            dt.Columns.Add("BaseType");
            dt.Columns.Add("IdProperty");
            dt.Columns.Add("KeyProperty");
            dt.Columns.Add("TitleProperty");
            dt.Columns.Add("TableName");
            dt.Columns.Add("TableAlias");
            dt.Columns.Add("AssemblyName");
            dt.Columns.Add("AssemblyFullName");
            foreach (var it in types)
            {
                var tab = it.GetITable();
                // Types without a table description get empty IdProperty, KeyProperty and
                // TitleProperty cells. AssemblyName keeps only the text before the first comma of
                // the assembly's display name, which is its simple name.
                dt.Rows.Add(it.Owner.TypeGuid(), it.Owner.Name, it.Owner.FullName,
                    it.HasNoParametersConstructor(), it.Owner.IsAbstract, it.Owner.BaseType,
                    tab == null ? "" : tab.IdColumn, tab == null ? "" : tab.KeyColumn, tab == null ? "" : tab.TitleColumn,
                    it.GetTableName(), it.GetTableCaption(), it.Owner.Assembly.FullName.Split(',')[0], it.Owner.Assembly.FullName);
            }
            return dt;
        }
    }
}
