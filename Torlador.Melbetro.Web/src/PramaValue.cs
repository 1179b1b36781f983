/*
 * Holds one request parameter: its name, the raw value, whether the request supplied it, and an
 * optional rule that gives the default value and does validation. Conversions and ToString report
 * error code W3000 through SubmitError when no rule is attached. Validate attaches a rule and
 * passes the raw value to it.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Web.Core;
using System;

namespace Torlador.Melbetro.Web
{
    public class PramaValue
    {
        /// <summary>
        /// Raw value as stored by the request helpers: a string, a string array, a JsonObject, a
        /// JsonObject array, or null.
        /// </summary>
        private object _value;

        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 参数规则
        /// </summary>
        public IPramaRule PramaRule { get; private set; }

        /// <summary>
        /// 是否存在值
        /// </summary>
        public bool Exist { get; private set; }


        /// <summary>
        /// 是否定义了参数规则
        /// </summary>
        public bool IsDefined
        {
            get
            {
                // True once a rule has been set, either by the constructor or by Validate.
                return PramaRule != null;
            }
        }

        /// <summary>
        /// 参数默认值
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if (PramaRule != null)
                {
                    return PramaRule.DefauleValue;
                }
                return null;
            }
        }

        public PramaValue(string name, object value, bool exist, IPramaRule rule)
        {
            _value = value;
            Name = name;
            Exist = exist;
            PramaRule = rule;
        }

        /// <summary>
        /// 转换到类型
        /// </summary>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public object ConvertTo(Type targetType)
        {
            if (!IsDefined)
            {
                ErrorCodes.W3000.SubmitError(Name);
            }
            // String values asked for as JsonObject or JsonObject array are parsed as JSON text;
            // every other case goes to ValueConverter with the rule's default.
            if (_value is string)
            {
                if (targetType == typeof(JsonObject))
                {
                    return Helpers.JsonHelper.FormatJsonString<JsonObject>(_value.ToString());
                }
                else if (targetType == typeof(JsonObject[]))
                {
                    return Helpers.JsonHelper.FormatJsonString<JsonObject[]>(_value.ToString());
                }
            }
            return ValueConverter.New().ConvertTo(_value, targetType, DefaultValue);
        }
        /// <summary>
        /// 转换到类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T ConvertTo<T>()
        {
            if (!IsDefined)
            {
                ErrorCodes.W3000.SubmitError(Name);
            }

            if (_value is string)
            {
                if (typeof(T) == typeof(JsonObject) || typeof(T) == typeof(JsonObject[]))
                {
                    return Helpers.JsonHelper.FormatJsonString<T>(_value.ToString());
                }
            }

            // The rule's default is used only when it already is a T; a default of "index" asked
            // for as int falls back to 0.
            return ValueConverter.New().ConvertTo<T>(_value, DefaultValue is T ? (T)DefaultValue : default(T));
        }


        /// <summary>
        /// 验证参数
        /// </summary>
        /// <param name="rule"></param>
        public void Validate(IPramaRule rule)
        {
            if (rule != null)
            {
                // Passing null keeps the current rule; a non-null rule replaces it for good, which
                // also changes the default used by later conversions.
                PramaRule = rule;
            }

            if (PramaRule == null)
            {
                throw new System.Exception("未设置参数规则，验证前请设置属性PramaRule。");
            }

            PramaRule.Validate(_value);

        }

        public override string ToString()
        {
            // A null value gives "" rather than null.
            if (!IsDefined)
            {
                ErrorCodes.W3000.SubmitError(Name);
            }
            if (_value != null)
            {
                return _value.ToString();
            }
            return "";
        }
    }
}
