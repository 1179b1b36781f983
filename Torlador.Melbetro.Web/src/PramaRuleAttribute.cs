/*
 * Declares one validation rule for one named request parameter, and a method can carry several of
 * them, one per parameter. The constructor chosen sets ValueType, TargetType and the Min and Max
 * bounds. Validate then checks a value against them in order: emptiness, then trimmed string
 * length or numeric range, then the regular expression. Failed checks are reported through
 * ExtendMethods.SubmitError with an error code and the parameter's display name rather than
 * through a return value. The two bounds constructors differ only in int versus double parameters,
 * so integer literals such as (1, 50) select the string-length rule and literals such as (1.0,
 * 50.0) select the numeric range.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Web.Core;
using System;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 参数合法性验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true)]
    public class PramaRuleAttribute : Attribute, IPramaRule
    {
        string _token = Guid.NewGuid().ToString();
        /// <summary>
        /// 唯一Token，由System.Guid.NewGuid().ToString()构成
        /// </summary>
        public string Token { get { return _token; } }

        string _pramaName = "";
        /// <summary>
        /// 参数名
        /// </summary>
        public string PramaName { get => _pramaName; set => _pramaName = value; }

        string _pramaNameCN = "";
        /// <summary>
        /// 参数中文名，用于抛出界面friendly错误
        /// </summary>
        public string PramaNameCN { get => _pramaNameCN; set => _pramaNameCN = value; }

        /// <summary>
        /// An empty value means no pattern check. Only the regex constructor sets it, though the
        /// public setter can set it too.
        /// </summary>
        string _regularExpress = "";
        /// <summary>
        /// 正则表达式，为string进行正则表达式验证
        /// </summary>
        public string RegularExpress { get => _regularExpress; set => _regularExpress = value; }

        /// <summary>
        /// 过滤器，请不要使用枚举.None值
        /// </summary>
        public FilterLevel Filter { get; set; }

        /// <summary>
        /// Each constructor overwrites this from its notEmpty argument, which also defaults to
        /// true.
        /// </summary>
        bool _notEmpty = true;
        /// <summary>
        /// true:值不得为空；false:允许为空
        /// </summary>
        public bool NotEmpty { get => _notEmpty; set => _notEmpty = value; }

        private object _defaultValue;
        /// <summary>
        /// 默认值
        /// </summary>
        public object DefauleValue { get => _defaultValue; set => _defaultValue = value; }

        /// <summary>
        /// When Min and Max are both 0, there is no length or range check: Validate skips the
        /// bounds in that case.
        /// </summary>
        private double _min = 0;
        /// <summary>
        /// 数字min
        /// </summary>
        public double Min { get => _min; set => _min = value; }

        private double _max = 0;
        /// <summary>
        /// 数字max
        /// </summary>
        public double Max { get => _max; set => _max = value; }

        /// <summary>
        /// The type that values are converted to, exposed through TargetType. It starts as object
        /// and each constructor replaces it.
        /// </summary>
        System.Type _targetType = typeof(object);

        private PramaValueType _valueType;
        /// <summary>
        /// 参数值类型，决定验证器对value如何解读
        /// </summary>
        public PramaValueType ValueType { get => _valueType; private set => _valueType = value; }
        /// <summary>
        /// 转换的目标类型
        /// </summary>
        public System.Type TargetType => _targetType; 

        /// <summary>
        /// 通用型构造器
        /// </summary>
        /// <param name="pramaName">参数名</param>
        /// <param name="pramaNameCN">参数中文名</param>
        /// <param name="targetType">参数转换类型</param>
        /// <param name="notEmpty">不允许空</param>
        /// <param name="defaultValue">默认值</param>
        /// <param name="filterLevel">过滤器级别</param>
        public PramaRuleAttribute(string pramaName, string pramaNameCN, Type targetType, bool notEmpty = true, object defaultValue = null, FilterLevel filterLevel = FilterLevel.None)
        {
            // ValueType is derived from targetType below, while Min and Max stay 0, so values
            // under this rule get no length or range check. For example, typeof(long) gives
            // Decimal with no range, typeof(JsonObject) gives Json and typeof(JsonObject[]) gives
            // JsonArray.
            this._pramaName = pramaName;
            this._pramaNameCN = pramaNameCN;
            this._notEmpty = notEmpty;
            this._targetType = targetType;
            this._defaultValue = defaultValue;
            this.Filter = filterLevel;
            // The checks run in order and the first match wins. long, int and other non-enum
            // value types become Decimal.
            if (this._targetType.IsValueType && !this._targetType.IsEnum) { this._valueType = PramaValueType.Decimal; return; }
            if (this._targetType == typeof(string)) { this._valueType = PramaValueType.String; return; }
            if (this._targetType.IsEnum) { this._valueType = PramaValueType.Enum; return; }
            // JsonObject[] is excluded here so that it falls through to the JsonArray check below.
            if (this._targetType.IsArray && this._targetType != typeof(JsonObject[])) { this._valueType = PramaValueType.Array; return; }
            if (this._targetType == typeof(JsonObject)) { this._valueType = PramaValueType.Json; return; }
            if (this._targetType == typeof(JsonObject[])) { this._valueType = PramaValueType.JsonArray; return; }
            // A type matching none of these keeps the default value.
        }
        /// <summary>
        /// 正则表达式验证的构造器
        /// </summary>
        /// <param name="pramaName">参数名</param>
        /// <param name="pramaNameCN">参数中文名</param>
        /// <param name="regularExpress">正则表达式</param>
        /// <param name="notEmpty">不允许空</param>
        /// <param name="defaultValue">默认值</param>
        /// <param name="filterLevel">过滤器级别</param>
        public PramaRuleAttribute(string pramaName, string pramaNameCN, string regularExpress, bool notEmpty = true, string defaultValue = "", FilterLevel filterLevel = FilterLevel.None) : this(pramaName, pramaNameCN, typeof(string), notEmpty, defaultValue, filterLevel)
        {
            // The chained call used typeof(string), so this is a String rule with bounds 0 and 0:
            // only emptiness and the pattern are checked.
            this._regularExpress = regularExpress;
        }
        /// <summary>
        /// 字符串长度验证的构造器
        /// </summary>
        /// <param name="pramaName">参数名</param>
        /// <param name="pramaNameCN">参数中文名</param>
        /// <param name="minLength">最短长度</param>
        /// <param name="maxLength">最长长度</param>
        /// <param name="notEmpty">不允许空</param>
        /// <param name="defaultValue">默认值</param>
        /// <param name="filterLevel">过滤器级别</param>
        public PramaRuleAttribute(string pramaName, string pramaNameCN, int minLength = 0, int maxLength = 1000, bool notEmpty = true, string defaultValue = "", FilterLevel filterLevel = FilterLevel.None)
        {
            // Min and Max hold character lengths here. With the defaults 0 and 1000, a value may
            // have at most 1000 characters after trimming.
            this._pramaName = pramaName;
            this._pramaNameCN = pramaNameCN;
            this._valueType = PramaValueType.String;
            this._min = minLength;
            this._max = maxLength;
            this._notEmpty = notEmpty;
            this._targetType = typeof(string);
            this._defaultValue = defaultValue;
            Filter = filterLevel;
        }
        /// <summary>
        /// 数值区间验证，数值范围0-0，则不被检查
        /// </summary>
        /// <param name="pramaName">参数名</param>
        /// <param name="pramaNameCN">参数中文名</param>
        /// <param name="min">数值区间小值</param>
        /// <param name="max">数值区间大值</param>
        /// <param name="notEmpty">不允许空</param>
        /// <param name="defaultValue">默认值</param>
        public PramaRuleAttribute(string pramaName, string pramaNameCN, double min, double max, bool notEmpty = true, double defaultValue = 0)
        {
            // TargetType becomes decimal and ValueType becomes Decimal; Filter is not set and
            // keeps its default value.
            this._pramaName = pramaName;
            this._pramaNameCN = pramaNameCN;
            this._min = min;
            this._max = max;
            this._notEmpty = notEmpty;
            this._targetType = typeof(decimal);
            this._valueType = PramaValueType.Decimal;
            this._defaultValue = defaultValue;
        }


        /// <summary>
        /// 验证接口
        /// </summary>
        /// <param name="value">值</param>
        public void Validate(string value)
        {
            //允许为空没错，传了还是要检查String.Empty
            if (String.IsNullOrEmpty(value))
            {
                // Null and empty values stop here. A required parameter reports W3003 with its
                // display name, while an optional one passes without any further checks, including
                // the regular expression.
                if (_notEmpty)
                    ExtendMethods.SubmitError(ErrorCodes.W3003, Exception.OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, new[] { this.PramaNameCN });
                return;
            } 
            // A value made only of spaces is not empty, so it reaches the checks below.
            switch (ValueType)
            {
                case PramaValueType.String:
                    // Length is measured after trimming. With bounds 1 and 50, the value "  " has
                    // length 0 and reports W3004, and a 51-character value reports W3005.
                    if (!(this._min == 0 && this._max == 0))
                    {
                        // Reversed bounds are reported as W1009, with max passed before min.
                        if (this._min > this._max)
                            ExtendMethods.SubmitError(ErrorCodes.W1009, Exception.OperationType.Parser, new[] { PramaNameCN, this._max.ToString(), this._min.ToString() });

                        var v2 = value.ToString().Trim();
                        if (v2.Length < this._min) ExtendMethods.SubmitError(ErrorCodes.W3004, Exception.OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, PramaNameCN, this._min.ToString());
                        if (v2.Length > this._max) ExtendMethods.SubmitError(ErrorCodes.W3005, Exception.OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, PramaNameCN, this._max.ToString());
                    }
                    break;
                case PramaValueType.Decimal:
                    // When both bounds are 0 the value is not parsed at all, so a non-numeric
                    // value passes this rule.
                    if (!(this._min == 0 && this._max == 0))
                    {
                        if (this._min > this._max)
                            ExtendMethods.SubmitError(ErrorCodes.W1008, Exception.OperationType.Parser, new[] { PramaNameCN, this._max.ToString(), this._min.ToString() });
                        double v1 = 0;
                        // With bounds 1 and 10, "12" reports W3008, "0" reports W3007, and "abc",
                        // which does not parse, reports W3006.
                        if (double.TryParse(value, out v1))
                        {
                            if (v1 < _min) ExtendMethods.SubmitError(ErrorCodes.W3007, OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, PramaNameCN, this._min.ToString());
                            if (v1 > _max) ExtendMethods.SubmitError(ErrorCodes.W3008, OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, PramaNameCN, this._max.ToString());
                        }
                        else ExtendMethods.SubmitError(ErrorCodes.W3006, OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, PramaNameCN, value.ToString());
                    }
                    break;
                // Enum, Json, Array, JsonArray and Unknown rules get no type-specific check here.
                case PramaValueType.Unknown: break;
                case PramaValueType.Enum: break;
                case PramaValueType.Json: break;
                case PramaValueType.Array: break;
                case PramaValueType.JsonArray: break;
                default: break;
            }
            // The pattern, if one is set, is checked for every non-empty value whatever its
            // ValueType; a mismatch reports W3001 with the value.
            if (!String.IsNullOrEmpty(this._regularExpress))
            {
                if (!RegularExpressionsHelper.Validate(value, this._regularExpress))
                    ExtendMethods.SubmitError(ErrorCodes.W3001, OperationType.Parser, Torlador.Melbetro.Log.LogSourceType.WebRuntime, PramaNameCN, value.ToString());
            }
            switch (Filter)
            {
                case FilterLevel.None: break;
                case FilterLevel.Sql: break;
                case FilterLevel.Javascript: break;
                case FilterLevel.Shell: break;
                case FilterLevel.Bat: break;
                case FilterLevel.VB: break;
                case FilterLevel.Python: break;
                default: break;
            }
        }

        /// <summary>
        /// 验证接口
        /// </summary>
        /// <param name="value">值</param>
        public void Validate(Object value)
        {
            // Null becomes the empty string and anything else its ToString text, so null is
            // handled by the emptiness rule.
            Validate(value == null ? "" : value.ToString());
        }
    }
}
