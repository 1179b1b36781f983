/*
 * Narrows the JSON dictionary to object values and adds typed reads. Get<T> first tries a direct
 * cast. It then wraps plain dictionaries as JsonObject on demand and turns JsonElement arrays into
 * JsonObject arrays; anything else is converted through ConvertTo. Format<T> deserializes either
 * the whole object or one string entry into a model through JsonHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// JSON对象
    /// </summary>
    [Serializable]
    public class JsonObject : JsonObject<object>
    {
        /// <summary>
        /// 构造JSON对象
        /// </summary>
        public JsonObject():base()
        { 
        }

        public JsonObject(params KeyValuePair<string,object>[] keyValues) : base(keyValues)
        {

        }
        /// <summary>
        /// 构造JSON对象
        /// </summary>
        /// <param name="dictionary">键值对</param>
        public JsonObject(IDictionary<string, object> dictionary, StringFormatType nameFormat= StringFormatType.None):base(dictionary, nameFormat)
        {
        }


        /// <summary>
        /// 构造JSON对象
        /// </summary>
        /// <param name="name">JSON对象的名称（用在Xml节点中）</param>
        public JsonObject(string name, StringFormatType nameFormat= StringFormatType.None): base(name, nameFormat)
        {
        }

        /// <summary>
        /// 获取Json数据
        /// </summary>
        /// <typeparam name="T">泛型T</typeparam>
        /// <param name="key">键名</param>
        /// <returns>获取Json数据</returns>
        public T Get<T>(string key)
        {
            // A missing key is logged together with the current stack trace and yields default(T)
            // instead of throwing.
            if (!ContainsKey(key))
            {
                new LogHook<MetaCodes>(MetaCodes.KeyNotExistsInJson, key, new System.Diagnostics.StackTrace().ToString()).Error();
                return default(T);
            }
            string format_key= FormatName(key);
            if (this[format_key] is T)
            {
                return (T)this[format_key];
            }
            // A plain Dictionary<string,object> requested as JsonObject is wrapped and written
            // back under the same key. The next call then succeeds at the first cast without
            // rebuilding it.
            if (typeof(T) == typeof(JsonObject)
                && this[format_key]?.GetType() == typeof(Dictionary<string,object>))
            {
                this[format_key] = new JsonObject((Dictionary<string, object>)this[format_key]);
            }
            if (this[format_key] is T)
            {
                return (T)this[format_key];
            }
            // For a JsonElement that holds an array, each element is serialized again and parsed
            // through JsonHelper, and the resulting array is converted to T. Other shapes fall
            // through to the general conversion.
            if (typeof(T) == typeof(JsonObject[]))
            {
                object v = this[format_key];
                if(v is JsonElement)
                {
                    JsonElement json_data = (JsonElement)v;
                    if ( json_data.ValueKind == JsonValueKind.Array)
                    {
                        return ((JsonElement)v).EnumerateArray().Select(p=> JsonHelper.FormatJsonString(JsonHelper.GetJsonString(p))).ToArray().ConvertTo<T>(default(T));
                    }
                }
            }
            // Last resort: ConvertTo, with default(T) as the fallback value.
            return this[format_key].ConvertTo<T>(default(T));
        }
        /// <summary>
        /// 格式化Json数据对象
        /// </summary>
        /// <typeparam name="T">泛型T</typeparam>
        /// <param name="key">键名</param>
        /// <returns>返回格式化后的Json数据对象</returns>
        public T Format<T>(string key = "") where T : class, new()
        {
            // With no key, the whole object is serialized with ToString and parsed into T.
            if (string.IsNullOrEmpty(key))
            {
                return JsonHelper.FormatJsonString<T>(this.ToString());
            }
            string json = this.Get<string>(key);
            // An absent or empty entry is logged and returns null instead of being parsed.
            if (string.IsNullOrEmpty(json))
            {
                new LogHook<MetaCodes>(MetaCodes.ArgumentIsNull).Error();
                return default(T);
            }
            return JsonHelper.FormatJsonString<T>(json);
        }
    }
}
