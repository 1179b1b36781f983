/*
 * Maps each operator member, apart from None, to its text form through a Value attribute. The
 * forms run from arithmetic signs to comparisons and SQL-style words such as like, is null and in.
 * The numbers run from 0 to 22 without gaps.
 */
namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 操作符类型
    /// </summary>
    public enum OperatorType
    {
        /// <summary>
        /// None carries no Value attribute, so it has no text form; it is also the default value,
        /// 0.
        /// </summary>
        None = 0,

        [Torlador.Melbetro.Attributes.Value("+")]
        Add = 1,

        [Torlador.Melbetro.Attributes.Value("-")]
        Subtract = 2,

        [Torlador.Melbetro.Attributes.Value("*")]
        Multiply = 3,

        [Torlador.Melbetro.Attributes.Value("/")]
        Divide = 4,

        [Torlador.Melbetro.Attributes.Value("&")]
        And = 5,

        [Torlador.Melbetro.Attributes.Value("|")]
        Or = 6,

        [Torlador.Melbetro.Attributes.Value("^")]
        Power = 7,

        [Torlador.Melbetro.Attributes.Value("%")]
        Modulo = 8,

        [Torlador.Melbetro.Attributes.Value("=")]
        Equal = 9,

        /// <summary>
        /// Equals carries the same text as Equal, so going from the text "=" back to a member finds
        /// two candidates.
        /// </summary>
        [Torlador.Melbetro.Attributes.Value("=")]
        Equals = 10,

        [Torlador.Melbetro.Attributes.Value("!=")]
        NotEqual = 11,

        /// <summary>
        /// As with Equal and Equals, NotEquals shares "!=" with NotEqual.
        /// </summary>
        [Torlador.Melbetro.Attributes.Value("!=")]
        NotEquals = 12,

        [Torlador.Melbetro.Attributes.Value(">")]
        GreaterThan = 13,

        [Torlador.Melbetro.Attributes.Value(">=")]
        GreaterThanOrEqual = 14,

        [Torlador.Melbetro.Attributes.Value("<")]
        LessThan = 15,

        [Torlador.Melbetro.Attributes.Value("<=")]
        LessThanOrEqual = 16,

        [Torlador.Melbetro.Attributes.Value("like")]
        Like = 17,

        [Torlador.Melbetro.Attributes.Value("not like")] 
        NotLike = 18,

        [Torlador.Melbetro.Attributes.Value("is null")]
        IsNull = 19,

        [Torlador.Melbetro.Attributes.Value("is not null")]
        IsNotNull = 20,

        [Torlador.Melbetro.Attributes.Value("in")]
        In = 21,

        [Torlador.Melbetro.Attributes.Value("not in")]
        NotIn = 22,
    }
}
