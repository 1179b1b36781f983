/*
 * A string-keyed dictionary that can print itself as JSON text. Every key passes through
 * FormatName, which trims it and reshapes it according to NameFormat, so lookups, inserts and the
 * indexer all agree on one stored form. ToString walks the entries and hands each value to the
 * static GetJsonString. That method recurses into nested JSON objects and lists and uses
 * System.Text.Json for other values. The object can also act as an XML node through Name and two
 * interface members that return empty text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Torlador.Melbetro.Extensions;
using System.Runtime.Serialization.Json;
using System.IO;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// JSON对象
    /// </summary>
    [Serializable]
    public class JsonObject<T> : Dictionary<string, T>, IJsonObject, IXmlNode
    {
        /// <summary>
        /// 获取或设置 JSON对象名称。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 获取或设置 键值
        /// </summary>
        /// <param name="key">键名</param>
        /// <returns>返回 键值</returns>
        public new T this[string key]
        {
            // Hides the dictionary indexer. Reading a missing key yields default(T) instead of
            // throwing, and every write goes through key formatting.
            get { return this.Get(key); }
            set { this.Set(key, value); }
        }

        /// <summary>
        /// Stored keys are already formatted, so this must be set before entries are added for
        /// lookups to match them.
        /// </summary>
        public StringFormatType NameFormat { get; set; } = StringFormatType.None;

        /// <summary>
        /// 构造JSON对象
        /// </summary>
        public JsonObject()
        {
            this.Name = "default";
            this.NameFormat = StringFormatType.None;
        }

        /// <summary>
        /// Each pair goes through Add, so duplicate keys, or keys that format to the same text,
        /// overwrite instead of throwing.
        /// </summary>
        public JsonObject(params KeyValuePair<string, T>[] keyValues) : base()
        {
            foreach(var kv in keyValues)
            {
                this.Add(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// 构造JSON对象
        /// </summary>
        /// <param name="dictionary">键值对</param>
        public JsonObject(IDictionary<string, T> dictionary, StringFormatType nameFormat = StringFormatType.None)
        {
            // NameFormat is assigned before the copy so that each incoming key is formatted with
            // it. Two source keys that format alike end up as one entry holding the later value.
            this.NameFormat = nameFormat;
            foreach (string key in dictionary.Keys)
            {
                this.Add(key, dictionary[key]);
            }
        }

        /// <summary>
        /// 构造JSON对象
        /// </summary>
        /// <param name="name">JSON对象的名称（用在Xml节点中）</param>
        public JsonObject(string name, StringFormatType nameFormat = StringFormatType.None)
        {
            this.Name = name;
            this.NameFormat = nameFormat;
        }
        /// <summary>
        /// 添加Json数据
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">值</param>
        /// <returns>返回添加json数据后的JSON对象</returns>
        public JsonObject<T> Add(string key, T value)
        {
            // Hides Dictionary.Add and delegates to Set, so an existing key is overwritten instead
            // of raising an exception. The instance is returned for chaining.
            return this.Set(key, value);
        }
        /// <summary>
        /// 添加Json数据
        /// </summary>
        /// <param name="keyValues">键值对</param>
        /// <returns>返回添加json数据后的JSON对象</returns>
        public JsonObject<T> AddRang(params KeyValuePair<string, T>[] keyValues)
        {
            // When keys repeat, later pairs win.
            foreach(var kv in keyValues)
            {
                this.Set(kv.Key, kv.Value);
            }
            return this;
        }

        protected string FormatName(string key)
        {
            // Trims before formatting, so " id " and "id" address the same entry.
            return StringHelper.GetFormatString(key.Trim(), NameFormat);
        }

        /// <summary>  
        /// 判断是否含有特定的Key        
        /// </summary>  
        /// <param name="key">key名</param>  
        public bool ContainsKey(string key)
        {
            // Hides the base check so that callers can pass an unformatted key.
            var format_key = FormatName(key);
            return base.ContainsKey(format_key);
        }

        /// <summary>
        /// 设置Json数据
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">数据值</param>
        public JsonObject<T> Set(string key, T value)
        {
            string format_key= FormatName(key);
            // Passes the raw key because ContainsKey formats it itself. The branch then writes or
            // adds under the formatted key.
            if (this.ContainsKey(key))
            {
                base[format_key] = value;
            }
            else
            {
                base.Add(format_key, value);
            }
            return this;
        }

        /// <summary>
        /// 获取Json数据
        /// </summary>
        /// <param name="key">键名</param>
        /// <returns>获取键值</returns>
        public T Get(string key)
        {
            string format_key = FormatName(key);
            if (ContainsKey(format_key))
            {
                return base[format_key];
            }
            // A missing key returns default(T), for example null for reference types or 0 for int.
            return default(T);
        }
        /// <summary>
        /// 返回json字符串
        /// </summary>
        public override string ToString()
        {
            // Defaults to the escaping mode that turns non-ASCII characters in strings into escape
            // sequences.
            return ToString(true);
        }
        public string ToString(bool toUnioncode=true)
        {
            var sb = new StringBuilder();
            // Tracks whether a comma is needed. It becomes true after the first entry.
            var FirstAdd = false;
            object _valueObj = null;
            foreach (var key in this.Keys)
            {
                if (FirstAdd)
                {
                    sb.Append(",");
                }
                FirstAdd = true;
                _valueObj = base[key];
                // Keys are written between quotes exactly as stored, so they appear in their
                // formatted form.
                sb.Append("\"" + key + "\":");
                sb.Append(GetJsonString(_valueObj, toUnioncode));
            }
            return "{" + sb.ToString() + "}";
        }

        /// <summary>
        /// 获取Json字符串
        /// </summary>
        /// <param name="value">数据值</param>
        /// <returns>返回值的Json字符串</returns>
        public static string GetJsonString(object value, bool toUnioncode=true)
        {
            object _valueObj = value;
            // A DataTable is first turned into its JSON list form, which then goes through the
            // checks below.
            if (_valueObj is System.Data.DataTable)
            {
                _valueObj = ((System.Data.DataTable)value).ToJsonList();
            }
            // Nested JSON objects print themselves with the same escaping choice.
            if (_valueObj is IJsonObject jsonObject)
            {
                return jsonObject.ToString(toUnioncode);
            }
            if (_valueObj != null)
            {
                // Any IList becomes a JSON array, and each element is rendered by this same
                // method, so nested lists and objects recurse. An empty list gives [].
                if (_valueObj is IList)
                {
                    var sb = new StringBuilder();
                    var first = false;
                    sb.Append("[");
                    foreach (var obj in _valueObj as IEnumerable)
                    {
                        if (first)
                        {
                            sb.Append(",");
                        }
                        sb.Append(JsonObject<T>.GetJsonString(obj, toUnioncode));
                        first= true;
                    }
                    sb.Append("]");
                    return sb.ToString();
                }
                else if (_valueObj is string)
                {
                    if (!toUnioncode)
                    {
                        return System.Text.Json.JsonSerializer.Serialize(_valueObj, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                    }
                    else
                    {
                        return System.Text.Json.JsonSerializer.Serialize(_valueObj);
                    }
                }
                else
                {
                    // Other values are serialized with System.Text.Json. Any \/Date(n)\/ text in
                    // the output is then replaced by the epoch plus n milliseconds, in local time,
                    // formatted as yyyy/MM/dd HH:mm:ss. For example, n = 0 gives the Unix epoch
                    // shown in local time.
                    string jsonValue = JsonSerializer.Serialize(_valueObj);
                    return Regex.Replace(jsonValue, @"\\/Date\(-?(\d+)\)\\/", match =>
                    {
                        var dt = new DateTime(1970, 1, 1);
                        dt = dt.AddMilliseconds(long.Parse(match.Groups[1].Value));
                        // The base DateTime has unspecified kind, so ToLocalTime treats it as UTC
                        // before shifting it.
                        dt = dt.ToLocalTime();
                        return dt.ToString("yyyy/MM/dd HH:mm:ss");
                    });
                }
            }
            // Reached only for null, which prints as the JSON literal null.
            return "null";
        }

        /// <summary>
        /// 获取使用 [DataContract]标注的类型的数据序列化Json
        /// </summary>
        /// <typeparam name="TModel">泛型类型</typeparam>
        /// <param name="obj">类型的对象</param>
        /// <returns>返回Json字符串</returns>
        public static string GetDataContractJsonString<TModel>(TModel obj)
        {
            // DataContractJsonSerializer writes into a memory stream, and its bytes are decoded as
            // UTF-8 to form the result.
            string json = "";
            using (var m = new MemoryStream())
            {
                (new DataContractJsonSerializer(typeof(TModel), new[] { typeof(TModel) })).WriteObject(m, obj);
                json = Encoding.UTF8.GetString(m.ToArray());
            }
            return json;
        }

        /// <summary>
        /// Explicit interface members return empty strings for both text and key. They are
        /// reachable only through an IXmlNode reference.
        /// </summary>
        string IXmlNode.Text
        {
            get
            {
                return "";
            }
        }

        string IXmlNode.Key
        {
            get
            {
                return "";
            }
        }
    }
}
