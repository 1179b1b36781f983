/*
 * Describes the validation rule for one action parameter: display name, emptiness, length or
 * numeric range, regular expression and filter level. The constructors sort the declared target
 * type into a ValueType, and ArgumentUtility.ValidateArgument uses that value to choose which
 * checks apply; Validate only forwards this rule and the value to it. Each instance also gets a
 * random GUID string as its Token. The type-based constructors leave Min and Max at zero, which
 * the validator treats as no range.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using System;
using ValueType = Torlador.Melbetro.Core.ValueType;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 验证参数规则属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public class ArgumentAttribute : Attribute, IArgumentRule
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        public ArgumentAttribute(string paramNameCN)
            : this(paramNameCN, typeof(object), true, ValueFilterLevel.None)
        {

        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="targetType">值类型</param>
        public ArgumentAttribute(string paramNameCN, Type targetType)
            : this(paramNameCN, targetType, true, ValueFilterLevel.None)
        {
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="targetType">值类型</param>
        /// <param name="notEmpty">不允许为空</param>
        public ArgumentAttribute(string paramNameCN, Type targetType, bool notEmpty)
            : this(paramNameCN, targetType, notEmpty, ValueFilterLevel.None)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="targetType">值类型</param>
        /// <param name="notEmpty">值能否为空</param>
        /// <param name="filterLevel">过滤级别</param>
        public ArgumentAttribute(string paramNameCN, Type targetType, bool notEmpty, ValueFilterLevel filterLevel)
        {
            // The branches below are tried in order. A type that matches none of them, such as
            // object or an ordinary class, keeps the default _valueType.
            this.ArgumentNameCN = paramNameCN;
            this.NotEmpty = notEmpty;
            this._targetType = targetType;
            this.Filter = filterLevel;

            // Every non-enum value type, including int, bool, DateTime and Guid, is classified as
            // Decimal. The enum test is needed here because enums are value types too; they are
            // classified further down.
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
                // This branch is reached for arrays other than JsonObject[] and arrays of files,
                // which fall through to the JsonArray and FileArray branches below.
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
                // The IFormFile interface and the concrete FormFile class both map to File.
                this._valueType = ValueType.File;
            }
            else if (this._targetType.IsArray && (this._targetType.GetElementType() == typeof(Microsoft.AspNetCore.Http.IFormFile) || this._targetType.GetElementType() == typeof(Microsoft.AspNetCore.Http.FormFile)))
            {
                // Arrays of either file type end here.
                this._valueType = ValueType.FileArray;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="pramaNameCN">参数中文名</param>
        /// <param name="regularExpress">正则验证表达式</param>
        /// <param name="notEmpty">不允许为空</param>
        /// <param name="filterLevel">过滤级别</param>
        public ArgumentAttribute(string pramaNameCN, string regularExpress, bool notEmpty, ValueFilterLevel filterLevel)
            : this(pramaNameCN, typeof(string), notEmpty, filterLevel)
        {
            // The delegated constructor has already classified the type as String, so the pattern
            // applies on top of that. Min and Max stay zero, so no length check runs.
            this.RegularExpress = regularExpress;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="minLength">最小长度</param>
        /// <param name="maxLength">最大长度</param>
        public ArgumentAttribute(string paramNameCN, int minLength = 0, int maxLength = 1000)
            : this(paramNameCN, minLength, maxLength, true, ValueFilterLevel.None)
        {

        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="minLength">最小长度</param>
        /// <param name="maxLength">最大长度</param>
        /// <param name="notEmpty">是否为空</param>
        /// <param name="filterLevel">过滤级别</param>
        public ArgumentAttribute(string paramNameCN, int minLength = 0, int maxLength = 1000, bool notEmpty = true, ValueFilterLevel filterLevel = ValueFilterLevel.None)
        {
            // Length rule whose target is always string; Min and Max count characters. With the
            // defaults 0 and 1000, a trimmed value of 1001 characters fails the maximum check.
            this._targetType = typeof(string);
            this._valueType = ValueType.String;
            this.ArgumentNameCN = paramNameCN;
            this.Min = minLength;
            this.Max = maxLength;
            this.NotEmpty = notEmpty;
            this.Filter = filterLevel;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="paramNameCN">参数中文名</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="notEmpty">能否为空</param>
        public ArgumentAttribute(string paramNameCN, double min, double max, bool notEmpty = true)
        {
            // Numeric range rule, treated as decimal whatever the parameter's real type; Filter is
            // not set here and keeps its default. Example: with min 1 and max 10, the value 12
            // gets the maximum error.
            this._targetType = typeof(decimal);
            this._valueType = ValueType.Decimal;
            this.ArgumentNameCN = paramNameCN;
            this.Min = min;
            this.Max = max;
            this.NotEmpty = notEmpty;
        }
        /// <summary>
        /// A new GUID is made for each constructed instance, so two attributes with identical
        /// arguments still have different tokens.
        /// </summary>
        private string _token = Guid.NewGuid().ToString();
        /// <summary>
        /// 验证参数规则唯一Key
        /// </summary>
        public string Token
        {
            get { return this._token; }
        }

        /// <summary>
        /// 参数名
        /// </summary>
        public string ArgumentName { get; set; }

        /// <summary>
        /// 参数中文名
        /// </summary>
        public string ArgumentNameCN { get; set; }

        /// <summary>
        /// 参数来源
        /// </summary>
        public string ValueFrom { get; set; }

        /// <summary>
        /// 参数默认值
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// 最大值/字符最大长度
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// 最小值/字符最小长度
        /// </summary>
        public double Min { get; set; }

        /// <summary>
        /// 能否为空
        /// </summary>
        public bool NotEmpty { get; set; }

        /// <summary>
        /// 正则验证表达式
        /// </summary>
        public string RegularExpress { get; set; }

        /// <summary>
        /// 参数是否申明
        /// </summary>
        public bool HasDeclared { get; set; } = true;

        /// <summary>
        /// 参数过滤注入级别
        /// </summary>
        public ValueFilterLevel Filter { get; set; }

        /// <summary>
        /// Set only by the constructors. It stays at the enum's default when the target type
        /// matches none of the classification branches.
        /// </summary>
        private ValueType _valueType;

        /// <summary>
        /// 参数值类型
        /// </summary>
        public ValueType ValueType
        {
            get { return this._valueType; }
            private set { this._valueType = value; }
        }

        /// <summary>
        /// The field is marked NonSerialized. TargetTypeName gives its full name, for example
        /// "System.Guid" for typeof(Guid), or an empty string when the type is null.
        /// </summary>
        [NonSerialized]
        private Type _targetType = typeof(object);
        /// <summary>
        /// 参数值目标类型名(如 System.Guid)
        /// </summary>
        public string TargetTypeName { get { return this._targetType == null ? "" : this._targetType.FullName; } }

        /// <summary>
        /// ArgumentRuleAttribute uses the same validation, so both kinds of rule behave alike for
        /// the same settings.
        /// </summary>
        public ArgumentCheckResult Validate(object value)
        {
            return ArgumentUtility.ValidateArgument(this, value);
        }

        /// <summary>
        /// Explicit interface implementation; callers holding an IValueRule reach the same logic
        /// and get the ArgumentCheckResult back as an IValueRuleCheckResult.
        /// </summary>
        IValueRuleCheckResult IValueRule.Validate(object value)
        {
            return this.Validate(value);
        }
    }
}
