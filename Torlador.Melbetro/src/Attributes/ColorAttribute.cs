namespace Torlador.Melbetro.Attributes;

/// <summary>
/// 颜色特性
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ColorAttribute : Attribute
{
    /// <summary>
    /// 颜色
    /// </summary>
    public string Color { get; private set; }

    /// <summary>
    /// 实例化颜色特性对象
    /// </summary>
    /// <param name="color"></param>
    public ColorAttribute(string color)
    {
        // Stored exactly as given; no format check is made on the color string.
        this.Color = color;
    }
}
