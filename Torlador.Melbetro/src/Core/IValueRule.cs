namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 验证规则
    /// </summary>
    public interface IValueRule
    {
        /// <summary>
        /// 非空
        /// </summary>
        bool NotEmpty { get; set; }

        /// <summary>
        /// 正规表达式，用于检查字符串的正规性
        /// </summary>
        string RegularExpress { get; set; }

        /// <summary>
        /// 最小值（整型、数值型）
        /// </summary>
        double Min { get; set; }
        /// <summary>
        /// 最大值（整型、数值型）
        /// </summary>
        double Max { get; set; }

        /// <summary>
        /// 根据规则检查值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        IValueRuleCheckResult Validate(object? value);
    }
}
