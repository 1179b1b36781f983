/*
 * Turns System.Text.Json elements into plain CLR values. The untyped GetValue walks an element
 * recursively by its ValueKind, while the typed overloads choose a JsonElement getter from the
 * target's TypeCode after treating Undefined and Null as empty. The named overload finds one
 * property of an object element and passes it to GetValue<T>, so it follows the same conversion
 * rules.
 */
using Torlador.Melbetro.Core;
using System.Text.Json;

namespace Torlador.Melbetro.Extensions
{
    public static class JsonElementExtension
    {
        /// <summary>
        /// The result depends only on ValueKind, so no target type is needed; for example
        /// [1,"a",null] becomes an object?[] holding 1.0, "a" and null.
        /// </summary>
        public static object? GetValue(this JsonElement element)
        {
            object? value = null;
            switch (element.ValueKind)
            {
                case JsonValueKind.Array:
                    // Arrays turn into object?[] and objects into JsonObject, converted
                    // recursively.
                    value = element.EnumerateArray().Select(p => p.GetValue()).ToArray();
                    break;
                case JsonValueKind.Object:
                    // The pairs keep the properties' document order, and each value goes through
                    // the same recursion, so nested objects and arrays are converted too.
                    value = new JsonObject(element.EnumerateObject().Select(p => new KeyValuePair<string, object?>(p.Name, p.Value.GetValue())).ToArray());
                    break;
                case JsonValueKind.String:
                    value = element.GetString();
                    break;
                case JsonValueKind.Number:
                    // Every number becomes double, so large integers can lose precision.
                    value = element.GetDouble();
                    break;
                case JsonValueKind.True: value = true;
                    break;
                case JsonValueKind.False:
                    value = false;
                    break;
                // Null and Undefined land here and give null.
                default:
                    value = null;
                    break;
            }
            return value;
        }
        /// <summary>
        /// 解析获取的值没有进行空值判断，使用时要注意
        /// </summary>
        /// <param name="element"></param>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public static object? GetValue(this JsonElement element, Type targetType)
        {
            object? value = null;
            // Undefined and Null return null; other kinds go to the typed getter, which throws
            // when the element kind does not match.
            if (element.ValueKind == JsonValueKind.Undefined || element.ValueKind == JsonValueKind.Null)
            {
                return value;
            }
            // Type.GetTypeCode of a Nullable type such as int? is Object, so nullable targets fall
            // to the default case and return null; GetValue<T> unwraps Nullable first.
            switch (Type.GetTypeCode(targetType))
            {
                case TypeCode.Boolean:
                    value = element.GetBoolean();
                    break;
                case TypeCode.DateTime:
                    // GetDateTime needs a String element in an ISO 8601 form and throws for other
                    // text or kinds.
                    value = element.GetDateTime();
                    break;
                case TypeCode.String:
                    value = element.GetString();
                    break;
                case TypeCode.Decimal:
                    value = element.GetDecimal();
                    break;
                case TypeCode.Double:
                    value = element.GetDouble();
                    break;
                case TypeCode.Single:
                    value = element.GetSingle();
                    break;
                case TypeCode.Int16:
                    value = element.GetInt16();
                    break;
                case TypeCode.Int32:
                    // The integer getters throw when the number has a fraction or is out of range;
                    // for example 1.5 or 3000000000 both fail for Int32.
                    value = element.GetInt32();
                    break;
                case TypeCode.Int64:
                    value = element.GetInt64();
                    break;
                case TypeCode.UInt16:
                    value = element.GetUInt16();
                    break;
                case TypeCode.UInt32:
                    value = element.GetUInt32();
                    break;
                case TypeCode.UInt64:
                    value = element.GetUInt64();
                    break;
                // Types without a case, such as Byte, Char or enums, return null and are not
                // converted.
                default:
                    break;
            }
            return value;
        }
        public static T? GetValue<T>(this JsonElement element)
        {
            // Starts at default(T), so an unhandled type code returns default rather than null for
            // value types.
            object? value = default(T);
            // For a value type T an empty element yields default(T); for example int gives 0 while
            // int? gives null.
            if (element.ValueKind == JsonValueKind.Undefined || element.ValueKind == JsonValueKind.Null)
            {
                return (T?)value;
            }
            // Unwrapping lets T = int? use the Int32 case; the boxed int then unboxes to int?
            // without error.
            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)))
            {
                case TypeCode.Boolean:
                    value = element.GetBoolean();
                    break;
                case TypeCode.DateTime:
                    value = element.GetDateTime();
                    break;
                case TypeCode.String:
                    value = element.GetString();
                    break;
                case TypeCode.Decimal:
                    value = element.GetDecimal();
                    break;
                case TypeCode.Double:
                    value = element.GetDouble();
                    break;
                case TypeCode.Single:
                    value = element.GetSingle();
                    break;
                case TypeCode.Int16:
                    value = element.GetInt16();
                    break;
                case TypeCode.Int32:
                    value = element.GetInt32();
                    break;
                case TypeCode.Int64:
                    value = element.GetInt64();
                    break;
                case TypeCode.UInt16:
                    value = element.GetUInt16();
                    break;
                case TypeCode.UInt32:
                    value = element.GetUInt32();
                    break;
                case TypeCode.UInt64:
                    value = element.GetUInt64();
                    break;
                default:
                    break;
            }
            // The unbox cast needs the getter's result type to equal T; the match is by TypeCode,
            // so an enum T throws here.
            return (T?)value;
        }
        public static T? GetValue<T>(this JsonElement element, string name)
        {
            // An empty element, a missing property and a property set to null all return the same
            // default, so the caller cannot tell them apart.
            if (element.ValueKind == JsonValueKind.Undefined || element.ValueKind == JsonValueKind.Null)
            {
                return default;
            }
            // Only valid on objects; TryGetProperty throws for other value kinds, such as arrays.
            if (!element.TryGetProperty(name, out JsonElement ele))
            {
                return default;
            }
            if (ele.ValueKind == JsonValueKind.Undefined || ele.ValueKind == JsonValueKind.Null)
            {
                return default;
            }
            // The property is converted with the same TypeCode rules, so a kind mismatch, such as
            // a string where T is int, still throws.
            return ele.GetValue<T>();
        }
    }
}
