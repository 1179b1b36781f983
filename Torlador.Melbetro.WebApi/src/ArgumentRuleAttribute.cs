/*
 * Method-level counterpart of ArgumentAttribute, marked obsolete. It may be placed several times
 * on one action, and each instance names the parameter it governs through ArgumentName. It keeps
 * the same rule data in explicit backing fields, sorts the target type into a ValueType with the
 * same ordered tests, and passes validation to ArgumentUtility.ValidateArgument. Unlike
 * ArgumentAttribute, HasDeclared defaults to false, and the names and regular expression start as
 * empty strings rather than null.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Core;
using System;
using ValueType = Torlador.Melbetro.Core.ValueType;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 验证参数规则属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    [Obsolete("建议使用ArgumentAttribute对参数进行标准")]
    public class ArgumentRuleAttribute : Attribute, IArgumentRule
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名 或uield 客户端中使用</param>
        /// <param name="notEmpty">不允许为空</param>
        public ArgumentRuleAttribute(string paramNameCN, bool notEmpty = true)
            : this("", paramNameCN, typeof(object), notEmpty, ValueFilterLevel.None)
        {

        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramName">参数名 uiel 客户端中使用</param>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="targetType">要转的类型</param>
        /// <param name="notEmpty">不允许为空</param>
        /// <param name="filterLevel">过滤级别</param>
        public ArgumentRuleAttribute(string paramName, string paramNameCN, Type targetType, bool notEmpty = true, ValueFilterLevel filterLevel = ValueFilterLevel.None)
        {
            // The parameter name is given explicitly because the attribute sits on the method
            // rather than on the parameter; the one-name constructor passes an empty name.
            this._paramName = paramName;
            this._paramNameCN = paramNameCN;
            this._notEmpty = notEmpty;
            this._targetType = targetType;
            this.Filter = filterLevel;

            // Same ordered classification as ArgumentAttribute: non-enum value types become
            // Decimal, then come string, enum, ordinary arrays, JsonObject, JsonObject[], single
            // files and arrays of files. Any other type keeps the default ValueType.
            if (this._targetType.IsValueType && !this._targetType.IsEnum)
            {
                this._valueType = ValueType.Decimal;
            }
            else if (this._targetType == typeof(string))
            {
                this._valueType = ValueType.String;
            }
            else if (this._targetType.IsEnum)
            {
                this._valueType = ValueType.Enum;
            }
            else if (this._targetType.IsArray && this._targetType != typeof(JsonObject[]) && this._targetType.GetElementType() != typeof(Microsoft.AspNetCore.Http.IFormFile) && this._targetType.GetElementType() != typeof(Microsoft.AspNetCore.Http.FormFile))
            {
                this._valueType = ValueType.Array;
            }
            else if (this._targetType == typeof(JsonObject))
            {
                this._valueType = ValueType.Json;
            }
            else if (this._targetType == typeof(JsonObject[]))
            {
                this._valueType = ValueType.JsonArray;
            }
            else if (this._targetType == typeof(Microsoft.AspNetCore.Http.IFormFile) || this._targetType == typeof(Microsoft.AspNetCore.Http.FormFile))
            {
                this._valueType = ValueType.File;
            }
            else if (this._targetType.IsArray && (this._targetType.GetElementType() == typeof(Microsoft.AspNetCore.Http.IFormFile) || this._targetType.GetElementType() == typeof(Microsoft.AspNetCore.Http.FormFile)))
            {
                this._valueType = ValueType.FileArray;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="pramaName">参数名 uiel 客户端中使用</param>
        /// <param name="pramaNameCN">参数中文名</param>
        /// <param name="regularExpress">正则验证表达式</param>
        /// <param name="notEmpty">不允许为空</param>
        /// <param name="filterLevel">过滤级别</param>
        public ArgumentRuleAttribute(string pramaName, string pramaNameCN, string regularExpress, bool notEmpty = true, ValueFilterLevel filterLevel = ValueFilterLevel.None)
            : this(pramaName, pramaNameCN, typeof(string), notEmpty, filterLevel)
        {
            // Set after the delegated constructor has classified the target as String. Min and Max
            // stay zero, so apart from the null check only the pattern check runs.
            this._regularExpress = regularExpress;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramName">参数名 uiel 客户端中使用</param>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="minLength">最小长度</param>
        /// <param name="maxLength">最大长度</param>
        /// <param name="notEmpty">不允许为空</param>
        /// <param name="filterLevel">过滤级别</param>
        public ArgumentRuleAttribute(string paramName, string paramNameCN, int minLength = 0, int maxLength = 1000, bool notEmpty = true, ValueFilterLevel filterLevel = ValueFilterLevel.None)
        {
            // Length rule with a string target; Min and Max bound the length of the trimmed value.
            // Example: with minLength 2 and maxLength 5, "a" gets the minimum error and "abcdef"
            // gets the maximum error.
            this._paramName = paramName;
            this._paramNameCN = paramNameCN;
            this._valueType = ValueType.String;
            this._min = minLength;
            this._max = maxLength;
            this._notEmpty = notEmpty;
            this._targetType = typeof(string);
            this.Filter = filterLevel;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramName">参数名 uiel 客户端中使用</param>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="notEmpty">不允许为空</param>
        public ArgumentRuleAttribute(string paramName, string paramNameCN, double min, double max, bool notEmpty = true)
        {
            // Numeric range rule; Filter is left at its default. Example: with min 0 and max 100,
            // "150" gets the maximum error and "abc" gets the not-a-number error instead.
            this._paramName = paramName;
            this._paramNameCN = paramNameCN;
            this._min = min;
            this._max = max;
            this._notEmpty = notEmpty;
            this._targetType = typeof(decimal);
            this._valueType = ValueType.Decimal;
        }

        /// <summary>
        /// A new GUID string for each instance serves as the rule's unique key.
        /// </summary>
        private string _token = Guid.NewGuid().ToString();
        /// <summary>
        /// 规则唯一Key
        /// </summary>
        public string Token
        {
            get
            {
                return this._token;
            }
        }

        /// <summary>
        /// 参数名
        /// </summary>
        public string ArgumentName
        {
            get
            {
                return this._paramName;
            }
            set
            {
                this._paramName = value;
            }
        }

        /// <summary>
        /// Starts as an empty string, so ArgumentName is null only if a constructor or the setter
        /// passes null.
        /// </summary>
        private string _paramName = "";

        /// <summary>
        /// 参数中文名
        /// </summary>
        public string ArgumentNameCN
        {
            get
            {
                return this._paramNameCN;
            }
            set
            {
                this._paramNameCN = value;
            }
        }
        /// <summary>
        /// Starts as an empty string, like the parameter name.
        /// </summary>
        private string _paramNameCN = "";

        /// <summary>
        /// 正则验证表达式
        /// </summary>
        public string RegularExpress
        {
            get { return this._regularExpress; }
            set { this._regularExpress = value; }
        }

        /// <summary>
        /// Starts as an empty string; the validator skips the pattern check for an empty
        /// expression.
        /// </summary>
        private string _regularExpress = "";

        /// <summary>
        /// 参数默认值
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// 参数来源
        /// </summary>
        public string ValueFrom { get; set; }

        /// <summary>
        /// 参数是否申明
        /// </summary>
        public bool HasDeclared { get; set; }

        /// <summary>
        /// 参数过滤注入级别
        /// </summary>
        public ValueFilterLevel Filter { get; set; }



        /// <summary>
        /// 是否允许为空
        /// </summary>
        public bool NotEmpty
        {
            get
            {
                return this._notEmpty;
            }
            set
            {
                this._notEmpty = value;
            }
        }

        /// <summary>
        /// Defaults to true, but every constructor path assigns it explicitly.
        /// </summary>
        private bool _notEmpty = true;

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min
        {
            get
            {
                return this._min;
            }
            set
            {
                this._min = value;
            }
        }

        /// <summary>
        /// Defaults to zero. When Min and Max are both zero, the validator skips the range and
        /// length checks.
        /// </summary>
        private double _min;

        /// <summary>
        /// 最大值
        /// </summary>
        public double Max
        {
            get
            {
                return this._max;
            }
            set
            {
                this._max = value;
            }
        }

        /// <summary>
        /// Marked NonSerialized; TargetTypeName reads it and gives an empty string when it is null.
        /// </summary>
        [NonSerialized]
        private Type _targetType = typeof(object);
        /// <summary>
        /// 参数值目标类型名(如 System.Guid)
        /// </summary>
        public string TargetTypeName { get { return this._targetType == null ? "" : this._targetType.FullName; } }

        /// <summary>
        /// Defaults to zero and pairs with _min to decide whether the validator checks a range.
        /// </summary>
        private double _max;

        /// <summary>
        /// 参数值类型
        /// </summary>
        public ValueType ValueType
        {
            get
            {
                return this._valueType;
            }
            private set
            {
                this._valueType = value;
            }
        }

        /// <summary>
        /// Assigned on each constructor path; it decides which type-specific checks ArgumentUtility
        /// runs.
        /// </summary>
        private ValueType _valueType;

        /// <summary>
        /// Uses the same routine as ArgumentAttribute, so identical settings give identical
        /// results.
        /// </summary>
        public ArgumentCheckResult Validate(object value)
        {
            return ArgumentUtility.ValidateArgument(this, value);
        }

        /// <summary>
        /// Explicit interface implementation that returns the same result through IValueRule.
        /// </summary>
        IValueRuleCheckResult IValueRule.Validate(object value)
        {
            return this.Validate(value);
        }
    }
}
