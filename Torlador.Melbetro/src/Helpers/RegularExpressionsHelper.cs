/*
 * Tests strings against regular expressions. The pattern is given either directly as a string or
 * as a RegularExpression enum member, which is turned into a pattern string and passed to the
 * string overload.
 */
using System;
using System.Text.RegularExpressions;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Helpers
{
    /// <summary>
    /// 正则表达式测试。（依赖：RegEx；可移除依赖：1）
    /// </summary>
    [MyClass("正则表达式处理类", MyClassAttribute.ClassType.Helper, MyClassAttribute.UsingMode.Manual)]
    public static class RegularExpressionsHelper
    {
        /// <summary>
        /// 验证字符串是否符合规则。（依赖：本类（Validate(string str, string expression)）；可移除依赖：1）
        /// </summary>
        /// <param name="str"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static bool Validate(string str, RegularExpression expression)
        {
            // The GetValue extension produces the text that is passed on as the pattern. Routing
            // through the string overload means the empty-pattern check applies here as well.
            var exp = ((Enum)expression).GetValue("");

            return Validate(str, exp);
        }

        /// <summary>
        /// 验证字符串是否符合规则。（依赖：RegEx；可移除依赖：1）
        /// </summary>
        /// <param name="str"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static bool Validate(string str, string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                throw new System.Exception("参数expression不能为空。");
            }

            // Matching ignores case and succeeds on any match inside str, not only a match of the
            // whole string. For example, "\d+" accepts "ab12" unless the pattern is anchored with
            // ^ and $.
            return Regex.Match(str, expression, RegexOptions.IgnoreCase).Success;
        }
    }
}
