/*
 * Marks an enum for bitwise use, tagged as ClassType.Enum.
 */
namespace Torlador.Melbetro.Attributes;

/// <summary>
/// 枚举按位操作特性
/// </summary>
public class BitEnumAttribute : MyClassAttribute
{
    public BitEnumAttribute(string description) : base(description, ClassType.Enum)
    {
    }
}
