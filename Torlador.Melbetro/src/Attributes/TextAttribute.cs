using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Attributes;

/// <summary>
/// 文本说明
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,AllowMultiple = false)]
public class TextAttribute : Attribute
{
    public virtual string Text { get; set; }
    public LangCode Lang { get; set; } = LangCode.zh_CN;
    /// <summary>
    /// 本地化键（Admin 011 插件的模型以列名给出）
    /// </summary>
    public string Localize { get; set; }
    /// <summary>
    /// 实例化文本说明特性对象
    /// </summary>
    /// <param name="text">文本说明</param>
    /// <param name="langCode">语言编码</param>
    public TextAttribute(string text,LangCode langCode= LangCode.zh_CN)
    {
        this.Text = text;
        this.Lang = langCode;
    }
}
