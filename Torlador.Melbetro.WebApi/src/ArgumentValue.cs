/*
 * Wraps one named request argument: its raw value, whether it was present, and an optional
 * IArgumentRule that supplies the default value and the validation. Conversion to a target type,
 * validation and string rendering all read the same raw value, which is set once in the
 * constructor. Each of these first checks for a rule and submits an ExceptionHook when there is
 * none. Conversion failures are reported through a W3011 hook instead of being caught silently.
 */
using System.Text.Json;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 参数值
    /// </summary>
    public class ArgumentValue
    {
        /// <summary>
        /// Raw value as received, kept unconverted; each conversion reads it again.
        /// </summary>
        private object? _value;
        /// <summary>
        /// 参数键
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 参数规则
        /// </summary>
        public IArgumentRule? ArgumentRule { get; private set; }
        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exist { get; private set; }

        /// <summary>
        /// 是否已定义参数
        /// </summary>
        public bool IsDefined => ArgumentRule != null;
        /// <summary>
        /// 默认值
        /// </summary>
        public object? DefaultValue
        {
            get
            {
                // The default comes only from the rule, so an argument with no rule has no
                // fallback value.
                if (ArgumentRule != null) return ArgumentRule.DefaultValue;

                return null;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="exist"></param>
        /// <param name="rule"></param>
        public ArgumentValue(string name, object? value, bool exist, IArgumentRule? rule)
        {
            _value = value;
            Name = name;
            Exist = exist;
            ArgumentRule = rule;
        }
        /// <summary>
        /// 转成目标类型
        /// </summary>
        /// <param name="targetType"></param>
        public object? ConvertTo(Type targetType)
        {
            // An argument with no rule is reported as W3000 before any conversion is attempted.
            if (!IsDefined) new ExceptionHook<MetaCodes>(MetaCodes.W3000, Name).Submit();

            // A string requested as JsonObject or JsonObject[] is parsed as JSON text with web
            // defaults, skipping the general conversion and the default value.
            if (_value is string && targetType == typeof(JsonObject))
                return JsonHelper.FormatJsonString<JsonObject>(_value.ToString(), JsonSerializerDefaults.Web);
            if (_value is string && targetType == typeof(JsonObject[]))
                return JsonHelper.FormatJsonString<JsonObject[]>(_value.ToString(), JsonSerializerDefaults.Web);

            object? value = null;

            try
            {
                // DefaultValue is passed to the conversion together with the target type.
                value = _value.ConvertTo(targetType, DefaultValue);
            }
            catch (System.Exception ex)
            {
                // The report carries the name, the raw text ("null" when absent), the target type
                // name and the exception text; the method then returns null.
                new ExceptionHook<MetaCodes>(MetaCodes.W3011, Name, _value == null ? "null" : _value.ToString(), targetType.FullName, ex.ToString()).Submit();
            }
            return value;

        }
        /// <summary>
        /// 转成目标类型
        /// </summary>
        public T? ConvertTo<T>()
        {
            if (!IsDefined) new ExceptionHook<MetaCodes>(MetaCodes.W3000, Name).Submit();

            if (_value is string)
            {
                if (typeof(T) == typeof(JsonObject) || typeof(T) == typeof(JsonObject[]))
                    return JsonHelper.FormatJsonString<T>(_value.ToString(), JsonSerializerDefaults.Web);
            }

            T? value = default(T);


            try
            {
                // The default is converted to T first and becomes the fallback passed to the
                // conversion of the raw value. With no default, the fallback stays default(T), for
                // example 0 for int.
                if (DefaultValue != null) value = DefaultValue.ConvertTo<T>();
                value = _value.ConvertTo<T>(value);
            }
            catch (System.Exception ex)
            {
                // On failure, value keeps the last successful assignment: the converted default if
                // that step succeeded, otherwise default(T).
                new ExceptionHook<MetaCodes>(MetaCodes.W3011, Name, _value == null ? "null" : _value.ToString(), typeof(T).FullName, ex.ToString()).Submit();
            }
            return value;
        }
        /// <summary>
        /// 判断合规性
        /// </summary>
        /// <returns></returns>
        public ArgumentCheckResult Check()
        {
            if (ArgumentRule == null) new ExceptionHook<MetaCodes>(MetaCodes.W1010, Name).Submit();
            // The validation result comes entirely from the rule.
            return ArgumentRule.Check(_value);
        }

        public override string ToString()
        {
            if (!IsDefined) new ExceptionHook<MetaCodes>(MetaCodes.W3000, Name).Submit();

            // A null raw value is rendered as an empty string, not as null.
            if (_value != null) return _value.ToString();

            return "";
        }
    }
}
