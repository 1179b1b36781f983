/*
 * Attaches a string or int value to a field or property, optionally paired with a member name.
 * Several may be applied, so one member can carry a list of suggested values.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Attributes;

/// <summary>
/// 值特性，枚举、对象属性建议，不必是实际类型
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
public class ValueAttribute : Attribute, IExtraValue
{
    /// <summary>
    /// Holds either the string as given or the boxed int.
    /// </summary>
    public virtual object Data { get; set; }
    /// <summary>
    /// 成员名称
    /// </summary>
    public string MemberName { get; set; } = "";


    public ValueAttribute(string data)
    {
        this.Data = data;
    }

    public ValueAttribute(int data)
    {
        this.Data = data;
    }

    public ValueAttribute(string memberName, string data)
    {
        this.MemberName = memberName;
        this.Data = data;
    }

    public ValueAttribute(string memberName, int data)
    {
        this.MemberName = memberName;
        this.Data = data;
    }

}
