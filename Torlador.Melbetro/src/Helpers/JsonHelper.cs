/*
 * Static JSON conversions built on two serializers: the FormatJsonString overloads use
 * System.Text.Json, and the DataContract pair uses DataContractJsonSerializer. The
 * string-producing methods delegate to the generic JsonObject type, while GetJsonObject walks an
 * object's public properties by reflection and turns each value into text. The FormatJsonString
 * overloads return null or default for null or empty input without calling the serializer. No
 * state is kept between calls, so the methods can be used in any order.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// Json帮助类。（依赖：.Net Core 3.1或 .Net 5；可移除依赖：1）
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// The only constructor is private, so the class cannot be instantiated and is used only
        /// through its static members.
        /// </summary>
        private JsonHelper()
        {
        }

        /// <summary>
        /// 判断字符串是否是Json格式。（依赖：无；可移除依赖：1）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsJsonString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // Only the first and last characters are checked and the content is never parsed, so
            // "{abc}" passes. A string that starts with "{" and ends with "}" is the one case that
            // returns true.
            if (str.StartsWith("{") && str.EndsWith("}"))
            {
                return true;
            }

            if (str.StartsWith("[") && str.EndsWith("]"))
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// 将对象转为对Json字符串。（依赖：Extensions；可移除依赖：1）
        /// </summary>
        /// <param name="value">如果要将List类型转为Json字符串，请使用JsonValues(`List`)，否则不会生成List中value属性；若要将List类型转为Json字符串可以使用`GetJsonList()`方法</param>
        /// <returns></returns>
        public static string GetJsonString(object value)
            => JsonObject<object>.GetJsonString(value, true);

        /// <summary>
        /// 将实体类转换为Json字符串。（依赖：DataContractJsonSerializer/MemoryStream；可移除依赖：1）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetDataContractJsonString<T>(T obj)
            => JsonObject<object>.GetDataContractJsonString(obj);

        /// <summary>
        /// 将对象序列化为一个JsonObject。
        /// 说明：和GetJsonString()类似的功能，不过本方法只返回JsonObject，不做Json字符串处理。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static JsonObject GetJsonObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            // GetProperties() with no binding flags returns public properties, static ones
            // included.
            PropertyInfo[] properties = obj.GetType().GetProperties();
            JsonObject jobj = new JsonObject();
            foreach (PropertyInfo property in properties)
            {
                // Properties marked with JsonIgnoreAttribute, or that have no getter, are left out
                // of the result.
                if (property.GetCustomAttribute<JsonIgnoreAttribute>() == null
                    && property.CanRead)
                {
                    var val = property.GetValue(obj, null);
                    // Each kept value is turned into text: null becomes an empty string and
                    // anything else uses its ToString(). An int 42 is stored as "42", and a nested
                    // object as whatever its ToString() returns.
                    jobj.Set(property.Name, val == null ? "" : val.ToString());
                }
            }

            return jobj;
        }

        /// <summary>
        /// 格式化Json字符串为对象Model。（依赖：.Net Core 8；可移除依赖：1）
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="serializerDefault"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T FormatJsonString<T>(string jsonString, JsonSerializerDefaults serializerDefault = JsonSerializerDefaults.Web)
        {
            if (string.IsNullOrEmpty(jsonString))
            {
                return default;
            }

            // A new options object is built from the chosen preset on each call.
            // AllowReadingFromString lets a quoted number, as in {"age":"42"}, fill an int
            // property with 42 under either preset.
            return JsonSerializer.Deserialize<T>(
                jsonString,
                new JsonSerializerOptions(serializerDefault)
                {
                    // 兼容字符串类型和数字类型。
                    NumberHandling = JsonNumberHandling.AllowReadingFromString
                });
        }

        /// <summary>
        /// 格式化Json字符串为对象。（依赖：.Net Core 8；可移除依赖：1）
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="serializerDefault"></param>
        /// <returns></returns>
        public static JsonObject FormatJsonString(string jsonString, JsonSerializerDefaults serializerDefault = JsonSerializerDefaults.Web)
        {
            if (string.IsNullOrEmpty(jsonString))
            {
                return null;
            }

            // Delegates to the generic overload with JsonObject as the target type, so it uses the
            // same preset and number handling.
            return FormatJsonString<JsonObject>(jsonString, serializerDefault);
        }

        /// <summary>
        /// 格式化Json字符串成指定Type的值。（依赖：.Net Core 8；可移除依赖：1）
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object FormatJsonString(string jsonString, Type type)
        {
            if (string.IsNullOrEmpty(jsonString))
            {
                return null;
            }

            // Uses the serializer's default options, not the Web preset. Property matching is
            // therefore case-sensitive, and quoted numbers are not accepted for numeric members.
            return JsonSerializer.Deserialize(jsonString, type);
        }

        /// <summary>
        /// 根据json字符串将其转化为指定类型的object。（依赖：DataContractJsonSerializer；可移除依赖：1）
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static TModel FormatDataContractJsonString<TModel>(string json)
        {
            TModel result;
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // The serializer is keyed to TModel, and TModel is also its only known type. The
                // string is read as UTF-8 bytes, and the stream is disposed before the result is
                // returned.
                DataContractJsonSerializer dcjs = new DataContractJsonSerializer(typeof(TModel), new Type[] { typeof(TModel) });
                result = (TModel)dcjs.ReadObject(stream);
            }
            return result;
        }
    }
}
