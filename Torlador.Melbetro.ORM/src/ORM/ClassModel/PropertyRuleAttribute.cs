/*
 * Property attribute that describes a validation rule: a regular expression, a value type, a
 * trimming mode, a not-empty flag and min/max bounds. Three public constructors choose the kind of
 * rule: a predefined RegularExpression enum value turned into its string through GetValue, a
 * string length range, or a numeric range typed as Int. All of them pass through the private
 * string constructor. Validate does no checking itself; on each call it resolves
 * IValueRuleCheckService from ServicesContainer and returns that service's result for this rule
 * and the value.
 */
using Torlador.Melbetro.ORM.DBSchema;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using System;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Containers;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 业务属性验证规则
    /// 这是针对属性验证字符规则的注释
    /// 注释此实体成员属性，规范成员取值的要求
    /// 属性规则对属性的验证只针对类型是字符型的属性
    /// 对数值型属性的验证请参考class:ValueRuleAttribute
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyRuleAttribute : PropertyBaseAttribute, IPropertyValueRule
    {
        /// <summary>
        /// 正则表达式规则，用于字符类型验证
        /// 正则表达式验证规则
        /// </summary>
        public string RegularExpress
        {
            // The length and numeric constructors set this to an empty string.
            get; set;
        } = "";


        /// <summary>
        /// 属性的类型，此值必须是任一数据库供应商支持的类型。
        /// 验证：如果赋值时类型不匹配，则赋值失败。
        /// </summary>
        public BaseDataType ValueType
        {
            // Only the numeric constructor sets Int; the length constructor sets String, and the
            // enum constructor passes through whatever the caller gives.
            get; set;
        } = BaseDataType.String;


        /// <summary>
        /// 设置是否去除字符串两端的空白，去除字符串两端的空白是为了减轻数值比较时可能由于空格而导致是否存在的误判
        /// 比如  " A "和"A"判别为不同的字符串
        /// 去除首尾空格是为了使字符串比较更准确。
        /// </summary>
        public SpaceTrimType TrimType
        {
            get; set;
        } = SpaceTrimType.None;


        /// <summary>
        /// 验证：此属性是为了判断属性值是否不为空，是字符串时，不能为空字符，不能全为空格字符串
        /// </summary>
        public bool NotEmpty
        {
            // Every constructor defaults this to true unless the caller passes false.
            get;set;
        }


        /// <summary>
        /// 验证：不能小于此值，对于常规数字类型和字符类型，是检查大小判断不等式是否成立
        /// 如果类型是字符，则是检查其长度是否合法
        /// </summary>
        public double Min
        {
            // Min and Max stay 0 for rules built from a regular expression.
            get; set;
        }


        /// <summary>
        /// 验证：不能大于此值，对于常规数字类型和字符类型，是检查大小判断不等式是否成立
        /// 如果类型是字符，则是检查其长度是否合法
        /// </summary>
        public double Max
        {
            get; set;
        }


        /// <summary>
        /// 正则表达式规则，用于字符类型验证
        /// </summary>
        /// <param name="expression">正则表达式枚举</param>
        /// <param name="notEmpty">字符串类型是否允许为空</param>
        /// <param name="valueType">需要验证的字符串类型</param>
        /// <param name="trimType">是否剔除两端的空格</param>
        public PropertyRuleAttribute(RegularExpression expression, bool notEmpty = true, BaseDataType valueType = BaseDataType.String, SpaceTrimType trimType = SpaceTrimType.None) : this(expression.GetValue(), notEmpty, valueType, trimType)
        {

        }


        /// <summary>
        /// 正则表达式规则，用于字符类型验证
        /// </summary>
        /// <param name="regularExpress">正则表达式</param>
        /// <param name="notEmpty">字符串类型是否允许为空</param>
        /// <param name="valueType">需要验证的字符串类型</param>
        private PropertyRuleAttribute(string regularExpress, bool notEmpty = true, BaseDataType valueType = BaseDataType.String, SpaceTrimType trimType = SpaceTrimType.None)
        {
            // The private constructor assigns the four settings independently, so their order has
            // no effect.
            TrimType = trimType;

            RegularExpress = regularExpress;

            ValueType = valueType;

            NotEmpty = notEmpty;
        }


        /// <summary>
        /// 检查字符值的长度区间。如果传入的属性值在最大值和最小值构成的闭区间之外，则验证失败，返回错误值
        /// </summary>
        /// <param name="minLength">字符的最小长度</param>
        /// <param name="maxLength">字符的最大长度</param>
        /// <param name="notEmpty">是否允许不为空</param>
        /// <param name="trimType">是否剔除两端的空格字符</param>
        public PropertyRuleAttribute(int minLength = 1, int maxLength = 1000, bool notEmpty = true, SpaceTrimType trimType = SpaceTrimType.None) : this("", notEmpty, BaseDataType.String, trimType)
        {
            // Integer literals bind to this overload, so [PropertyRule(0, 100)] is a string length
            // range of 0 to 100, while [PropertyRule(0.0, 100.0)] selects the numeric overload.
            // With no arguments at all, only this overload fits, giving lengths 1 to 1000.
            Min = minLength;

            Max = maxLength;
        }


        /// <summary>
        /// 检查整数值的区间。如果传入的属性值在最大值和最小值构成的闭区间之外，则验证失败，返回错误值
        /// </summary>
        /// <param name="minValue">整数的最小值</param>
        /// <param name="maxValue">整数的最大值</param>
        /// <param name="notEmpty">是否允许不为空</param>
        public PropertyRuleAttribute(double minValue, double maxValue, bool notEmpty = true) : this("", notEmpty, BaseDataType.Int)
        {
            // ValueType is Int even for fractional bounds, such as 0.5 to 2.5, and TrimType stays
            // None.
            Min = minValue;

            Max = maxValue;
        }


        /// <summary>
        /// 验证属性值是否有效。每一个属性都可以验证自己赋值规范性
        /// </summary>
        /// <param name="value">属性待验证的值</param>
        /// <returns>返回值验证的结果</returns>
        public IValueRuleCheckResult Validate(object? value)
        {
            // The service is resolved from the container on every call, and its result is returned
            // unchanged.
            var result = ServicesContainer.GetService<IValueRuleCheckService>().Validate(this, value);

            return result;
        }

    }
}
