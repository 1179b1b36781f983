using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 针对表结构schema的缓存服务
    /// </summary>
    public interface IModelSchemaCacheServcie : IService
    {
        /// <summary>
        /// 获取【类型数据结构说明】
        /// </summary>
        JsonObject GetSchema(Type modelType);
        /// <summary>
        /// 获取【类型名称和类型的数据结构说明信息】
        /// </summary>
        JsonObject GetSchemaInfo(Type modelType, NameObfuscateType obfuscate);
        
        /// <summary>
        /// Entries are added with a DateTime expiry.
        /// </summary>
        void Add(string key, JsonObject value, DateTime expireAt);
        JsonObject Get(string key);
        bool ContainsKey(string key);
        void Remove(string key);
        void Clear();
    }
}
