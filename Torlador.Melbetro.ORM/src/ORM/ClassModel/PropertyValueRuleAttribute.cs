/*
 * Declares a validation rule attached to a property or parameter: a length range for strings, a
 * value range for numbers, or a regular expression. Callers pass a value to Validate, which turns
 * it into a string, applies the range check chosen by ValueType and then the regex check. It
 * returns true exactly when the message stays empty.
 */
using Torlador.Melbetro.Core;
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 属性约定格式验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class PropertyValueRuleAttribute : PropertyBaseAttribute, IPropertyValueRule
    {
        public SpaceTrimType TrimType { get; set; }
        public string RegularExpress { get; set; } = "";

        public BaseDataType ValueType { get; set; } = BaseDataType.String;

        public bool NotEmpty { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        /// <summary>
        /// Private constructor shared by the public ones. It leaves Min and Max at 0, so each
        /// public constructor sets them afterwards.
        /// </summary>
        private PropertyValueRuleAttribute(string regularExpress, BaseDataType valueType = BaseDataType.String, bool notEmpty = true, SpaceTrimType trimType = SpaceTrimType.None)
        {
            TrimType = trimType;
            RegularExpress = regularExpress;
            ValueType = valueType;
            NotEmpty = notEmpty;
        }
        /// <summary>
        /// With two int arguments, overload resolution picks this constructor, so
        /// [PropertyValueRule(1, 50)] is a string length rule, while (0.0, 100.0) selects the
        /// numeric constructor below.
        /// </summary>
        public PropertyValueRuleAttribute(int minLength = 1, int maxLength = 1000, bool notEmpty = true, SpaceTrimType trimType = SpaceTrimType.None) : this("", BaseDataType.String, notEmpty, trimType)
        {
            Min = minLength;
            Max = maxLength;
        }
        public PropertyValueRuleAttribute(double minValue, double maxValue, bool notEmpty = true) : this("", BaseDataType.Numeric, notEmpty, SpaceTrimType.None)
        {
            Min = minValue;
            Max = maxValue;
        }
        public bool Validate(string value, out string msg)
        {
            msg = "";
            // Kinds other than Int, Numeric and String skip the range check, so only the regex
            // rule can fail them.
            switch (ValueType)
            {
                case BaseDataType.Int:
                case BaseDataType.Numeric:
                    {
                        double v = 0;
                        // Example: with Min 10 and Max 20, the value "25" parses to 25, passes the
                        // lower check and sets the upper-bound message.
                        if (double.TryParse(value, out v))
                        {
                            if (v < Min)
                                msg = "值度不得小于：" + Min.ToString();
                            if (v > Max)
                                msg = "值不得大于：" + Max.ToString();
                        }
                        else
                        {
                            msg = ("值（" + value + "）不是有效数值");
                        }
                    }
                    break;
                case BaseDataType.String:
                    {
                        // Length is measured after trimming both ends, so "  abc " counts as 3
                        // against Min and Max.
                        var s = value.ToString().Trim();
                        if (s.Length < Min)
                            msg = ("长度不得小于：" + Min.ToString());
                        if (s.Length > Max)
                            msg = ("长度不得大于：" + Max.ToString());
                    }
                    break;
            }
         
            // A regex failure replaces any range message, so at most one message is returned.
            if (!string.IsNullOrEmpty(RegularExpress) && !Validate(value, RegularExpress))
                msg=("值（" + value + "）不符合规则约束（正则表达式）");
            return msg.Length == 0;
        }

        public bool Validate(object value, out string msg)
        {
            // Null becomes an empty string, which fails numeric parsing and has length 0 under
            // string rules.
            return Validate(value == null ? "" : value.ToString(), out msg);
        }


        public bool Validate(string str, string expression)
        {

            // Matching ignores case, and an unanchored pattern succeeds if any substring matches,
            // so ^ and $ are needed to constrain the whole value.
            var match = Regex.Match(str, expression, RegexOptions.IgnoreCase);

            return match.Success;
        }
    }
}
