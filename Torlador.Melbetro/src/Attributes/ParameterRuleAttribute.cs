using System.Reflection;

using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Attributes;

/// <summary>
/// 参数规则
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
public class ParameterRuleAttribute : Attribute, IParameterRule
{
    /// <summary>
    /// 宿主，参数信息
    /// </summary>
    public ParameterInfo? Owner { get; set; }
    public SpaceTrimType TrimType { get; set; }
    /// <summary>
    /// 不能为空
    /// </summary>
    public bool NotEmpty { get; set; }
    /// <summary>
    /// 最小值
    /// </summary>
    public double Min { get; set; }
    /// <summary>
    /// 最大值
    /// </summary>
    public double Max { get; set; }
    /// <summary>
    /// 正则表达式验证规则
    /// </summary>
    public string RegularExpress { get; set; } = "";

    /// <summary>
    /// Unset rule values keep their defaults: Min and Max are 0 and RegularExpress is empty.
    /// </summary>
    public ParameterRuleAttribute()
    {
    }

    /// <summary>
    /// 验证指定的值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public IValueRuleCheckResult Validate(object? value)
    {
        // Validation is handed to the IValueRuleCheckService from ServicesContainer, with this
        // attribute as the rule, so the service reads TrimType, NotEmpty, Min, Max and
        // RegularExpress from it.
        return ServicesContainer.GetService<IValueRuleCheckService>().Validate(this, value);

    }
}
