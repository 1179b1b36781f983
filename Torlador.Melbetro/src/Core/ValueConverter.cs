/*
 * Converts an arbitrary value to a runtime target type by running it through a fixed series of
 * checks: null and empty input, values already of the target type, enums, JSON objects, arrays of
 * JSON objects, other reference types, and finally a switch on the target's TypeCode. Failures on
 * most paths build an ExceptionHook with a MetaCodes code, submit it, and fall back to the
 * caller's default value. A final check drops any result whose runtime type still differs from the
 * target. One static instance is handed out by New, and the generic overload wraps the non-generic
 * one.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 数值转换器。
    /// </summary>
    internal sealed class ValueConverter
    {
        /// <summary>
        /// 构造转换器对象。
        /// </summary>
        /// <returns>返回转换器对象</returns>
        public static ValueConverter New()
        {
            // Every call returns the same static instance; the class has no instance fields, so
            // sharing it carries no per-caller state.
            return _convter;
        }

        private ValueConverter()
        {
        }

        /// <summary>
        /// 值的转换。
        /// </summary>
        /// <param name="value">被转换的数据值</param>
        /// <param name="targetType">转换的类型</param>
        /// <returns>返回转换结果</returns>
        public object ConvertToValue(object value, Type targetType, object defaultValue)
        {
            // Stays null unless a branch assigns it, so a switch case with no match yields null.
            object result = null;
            // A null value is retried with the default as the value and a null default, so the
            // recursion is at most one level deep.
            if (value == null)
            {
                if (defaultValue == null)
                {
                    return null;
                }
                return ConvertToValue(defaultValue, targetType, null);
            }
            // IsSubclassOf excludes the type itself and ignores interfaces, so the equality test
            // is needed for exact matches, and a value that only implements an interface target
            // falls through.
            if (value.GetType() == targetType || value.GetType().IsSubclassOf(targetType))
            {
                return value;
            }
            // An empty string is treated the same as null and replaced by the converted default.
            if (value is string && string.IsNullOrEmpty((string)value))
            {
                if (defaultValue == null)
                {
                    return null;
                }
                return ConvertToValue(defaultValue, targetType, null);
            }
            // A numeric text such as "2" goes through Enum.ToObject, which does not check that 2
            // names a member; any other text is parsed as a member name ignoring case, so "red"
            // matches Red.
            if (targetType.IsEnum)
            {
                var val = 0;
                try
                {
                    if (int.TryParse(value.ToString(), out val))
                    {
                        result = Enum.ToObject(targetType, val);
                    }
                    else
                    {
                        result = Enum.Parse(targetType, value.ToString(), true);
                    }
                }
                catch (System.Exception ex)
                {
                    // The default is returned unconverted here and this path skips the type check
                    // at the end of the method.
                    result = defaultValue;
                    new ExceptionHook<MetaCodes>(MetaCodes.S402, value.ToString(), targetType.FullName, ex.ToString()).Submit(OperationType.CommitAndError);
                }
                return result;
            }
            // An enum source is handled here only for string (its member name) and int; other
            // targets fall through to the later branches.
            if (value.GetType().IsEnum)
            {
                if (targetType == typeof(string))
                {
                    return value.ToString();
                }
                else if (targetType == typeof(int))
                {
                    return (int)value;
                }
            }
            //Josn支持
            if (targetType == typeof(JsonObject))
            {
                // A string is formatted directly, while any other object is first serialized with
                // GetJsonString and then formatted.
                try
                {
                    if (value is string)
                    {
                        result = JsonHelper.FormatJsonString(value + "");
                    }
                    else if (value != null)
                    {
                        result = JsonHelper.FormatJsonString(JsonHelper.GetJsonString(value));
                    }
                }
                catch (System.Exception ex)
                {
                    result = defaultValue;
                    new ExceptionHook<MetaCodes>(MetaCodes.S405, value + "", ex.ToString()).Submit(OperationType.CommitAndError);
                }
                return result;
            }
            // Only a JsonElement of kind Array going to a JsonObject array is converted, with each
            // element serialized and formatted; other arrays reach the reference-type branch below
            // and are reported.
            if (targetType.IsArray)//数组转换
            {
                if (targetType.GetElementType() == typeof(JsonObject)
                    && value is JsonElement)
                {
                    var json_array = (JsonElement)value;
                    if (json_array.ValueKind == JsonValueKind.Array)
                    {
                        result = ((JsonElement)value).EnumerateArray().Select(p => JsonHelper.FormatJsonString(JsonHelper.GetJsonString(p))).ToArray();
                        return result;
                    }
                }
            }
            // Apart from string, any reference type that reaches this point has no conversion, so
            // the failure is reported with the current stack trace and the converted default is
            // returned.
            if (targetType.IsClass && targetType != typeof(string))
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S400, value.GetType().FullName, value + "", targetType.FullName, (new StackTrace()).ToString()).Submit(OperationType.CommitAndError);
                if (defaultValue == null)
                {
                    return null;
                }
                return ConvertToValue(defaultValue, targetType, null);
            }
            try
            {
                // A Nullable<T> target is unwrapped so the switch sees, for example, Int32 for
                // int?; the final type check then compares against the unwrapped type.
                if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    targetType = Nullable.GetUnderlyingType(targetType);
                }
                switch (Type.GetTypeCode(targetType))
                {
                    case TypeCode.Boolean:
                        int _intBool = 0;
                        bool _boolVal = false;
                        // A number is tried first, so "5" gives true and "0" or "-1" give false;
                        // otherwise "true" or "False" are parsed, and any other text leaves the
                        // result null.
                        if (int.TryParse(value.ToString(), out _intBool))
                        {
                            result = _intBool > 0;
                        }
                        else if (bool.TryParse(value.ToString(), out _boolVal))
                        {
                            result = _boolVal;
                        }
                        break;
                    case TypeCode.Char:
                        result = Convert.ToChar(value);
                        break;
                    case TypeCode.DateTime:
                        if (value != DBNull.Value && value.ToString() != "")
                        {
                            // An int is multiplied by 1000 before ToDateTime while a long is
                            // passed unchanged, so 1700 becomes 1700000L; numeric strings are
                            // turned into a long through ConvertTo.
                            if (value is int)
                            {
                                result = (long.Parse(value.ToString()) * 1000L).ToDateTime();
                            }
                            else if (value is long)
                            {
                                result = ((long)value).ToDateTime();
                            }
                            else if (StringHelper.IsInt(value.ToString()))
                            {
                                result = value.ConvertTo(0L).ToDateTime();
                            }
                            else
                            {
                                // When the text has a third space-separated part longer than three
                                // characters, only its first three characters are kept, so "x y
                                // abcdef" is parsed as "x y abc".
                                var arr = value.ToString().Split(' ');
                                if (arr.Length > 2 && arr[2].Length > 3)
                                {
                                    result = DateTime.Parse(arr[0] + " " + arr[1] + " " + arr[2].Substring(0, 3));
                                }
                                else
                                    result = DateTime.Parse(value.ToString());
                            }
                        }
                        break;
                    case TypeCode.DBNull:
                        result = value;
                        break;
                    case TypeCode.Decimal:
                        decimal dc;
                        // On a failed parse the original value is kept, which the type check at
                        // the end turns into null; the same applies to the other numeric cases.
                        if (decimal.TryParse(value.ToString(), out dc))
                        {
                            result = dc;
                        }
                        else
                        {
                            result = value;
                        }
                        break;
                    case TypeCode.Double:
                        {
                            if (double.TryParse(value.ToString(), out double dbl))
                            {
                                result = dbl;
                            }
                            else
                            {
                                result = value;
                            }
                        }
                        break;
                    case TypeCode.Empty:
                        result = value;
                        break;
                    case TypeCode.Int16:
                        // A bool becomes 1 or 0; other values are parsed as double and truncated
                        // by the cast, so "3.9" gives 3; the texts "true" and "false" give 1 and
                        // 0.
                        if (value is bool)
                        {
                            result = ((bool)value) ? (short)1 : (short)0;
                        }
                        else
                        {
                            if (double.TryParse(value.ToString(), out double double_int16))
                            {
                                result = (short)double_int16;
                            }
                            else
                            {
                                if (bool.TryParse(value.ToString(), out bool boolVal))
                                {
                                    result = boolVal ? (short)1 : (short)0;
                                }
                                else
                                {
                                    result = value;
                                }
                            }
                        }
                        break;
                    case TypeCode.Int32:
                        // A DateTime is turned into a timestamp by ToShortTimeStamp; the Int64
                        // case uses ToLongTimeStamp instead.
                        if (value is DateTime)
                        {
                            result = ((DateTime)value).ToShortTimeStamp();
                        }
                        else if (value is bool)
                        {
                            result = ((bool)value) ? 1 : 0;
                        }
                        else
                        {
                            if (double.TryParse(value.ToString(), out double double_int32))
                            {
                                result = (int)double_int32;
                            }
                            else
                            {
                                if (bool.TryParse(value.ToString(), out bool boolVal))
                                {
                                    result = boolVal ? 1 : 0;
                                }
                                else
                                {
                                    result = value;
                                }
                            }
                        }
                        break;
                    case TypeCode.Int64:
                        if (value is DateTime)
                        {
                            result = ((DateTime)value).ToLongTimeStamp();
                        }
                        else if (value is bool)
                        {
                            result = ((bool)value) ? 1L : 0L;
                        }
                        else
                        {
                            if (double.TryParse(value.ToString(), out double double_int64))
                            {
                                result = (long)double_int64;
                            }
                            else
                            {
                                if (bool.TryParse(value.ToString(), out bool boolVal))
                                {
                                    result = boolVal ? 1L : 0L;
                                }
                                else
                                {
                                    result = value;
                                }
                            }
                        }
                        break;
                    case TypeCode.Single:
                        if (value is bool)
                        {
                            result = ((bool)value) ? 1f : 0f;
                        }
                        else
                        {
                            // Unlike the integer cases, text such as "true" is not accepted here
                            // and stays as the original value.
                            if (float.TryParse(value.ToString(), out float float_single))
                            {
                                result = float_single;
                            }
                            else
                            {
                                result = value;
                            }
                        }
                        break;
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        if (value is bool)
                        {
                            result = Convert.ChangeType(((bool)value) ? 1 : 0, targetType);
                        }
                        else
                        {
                            // The double is truncated to long and Convert.ChangeType then checks
                            // the range, so "300" to Byte or "-1" to UInt32 throws
                            // OverflowException and ends in the catch below.
                            if (double.TryParse(value.ToString(), out double double_sbyte))
                            {
                                result = Convert.ChangeType((long)double_sbyte, targetType);
                            }
                            else
                            {
                                result = value;
                            }
                        }
                        break;
                    case TypeCode.String:
                        // Value is never null here because the null case returned at the top.
                        result = value == null ? value : value.ToString();
                        break;
                    default:
                        // Empty strings already returned earlier, so this case normally passes the
                        // value through, and the type check below decides whether it survives.
                        if (value is string && string.IsNullOrEmpty(value.ToString()))
                        {
                            result = defaultValue;
                        }
                        else
                        {
                            result = value;
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // The default is returned as given, and is still subject to the type check that
                // follows.
                result = defaultValue;
                new ExceptionHook<MetaCodes>(MetaCodes.S401, value.ToString(), targetType.FullName, ex.ToString()).Submit(OperationType.CommitAndError);
            }
            // Any result whose runtime type differs from the target is dropped, for example "abc"
            // converted to Double stays a string and becomes null; this is submitted as
            // HiddenAndError rather than CommitAndError.
            if (result != null && result.GetType() != targetType)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S404, value.ToString(), result.GetType().FullName, targetType.FullName).Submit(OperationType.HiddenAndError);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// 值的转换。
        /// </summary>
        /// <param name="value">被转换的数据值</param>
        /// <returns>返回转换结果</returns>
        public T ConvertToValue<T>(object value, T defaultValue)
        {
            // The default is returned when the value is null or when conversion yields null; it is
            // also passed on so the non-generic method can convert it.
            T result = defaultValue;
            if (value == null)
            {
                return result;
            }
            // The default goes in as an object, so for a value type T it is boxed and converted
            // like any other value.
            object innerValue = ConvertToValue(value, typeof(T), defaultValue);
            if (innerValue == null)
            {
                return result;
            }
            // For a nullable T such as int?, a boxed int unboxes directly to int?, so the
            // unwrapped result of the non-generic method fits.
            T innerResult = (T)innerValue;
            if (innerResult == null)
            {
                return result;
            }
            try
            {
                result = (T)innerResult;
            }
            catch (System.Exception ex)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.S403, value.ToString(), typeof(T).FullName, ex.ToString()).Submit(OperationType.CommitAndError);
            }
            return result;
        }

        /// <summary>
        /// Created once when the type is first initialized; the private constructor keeps other
        /// code from making further instances.
        /// </summary>
        private static ValueConverter _convter = new ValueConverter();
    }
}
