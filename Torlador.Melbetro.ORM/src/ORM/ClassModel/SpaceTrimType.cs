/*
 * Choices for how whitespace is trimmed from a value, each labelled through a Text attribute.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.ORM.ClassModel
{
    public enum SpaceTrimType
    {
        [Text("不处理")]
        None,
        [Text("删除左边空格")]
        Start,
        [Text("删除右边空格")]
        End,
        [Text("删除前后空格")]
        StartAndEnd,
        [Text("删除全部空格")]
        All
    }
}
