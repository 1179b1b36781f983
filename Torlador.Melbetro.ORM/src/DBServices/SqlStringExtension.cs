using System.Text.RegularExpressions;

namespace Torlador.Melbetro.Extensions
{
    /// <summary>
    /// Checks and cleans text written into SQL without parameters.
    /// </summary>
    public static class SqlStringExtension
    {
        /// <summary>
        /// Statement keywords, comment marks and statement separators.
        /// </summary>
        private static readonly Regex _sqlKeywords = new Regex(@"\b(select|insert|update|delete|drop|truncate|alter|create|exec|execute|union|declare)\b|--|;|/\*|\*/", RegexOptions.IgnoreCase);

        /// <summary>
        /// True when the text holds no SQL keyword, comment mark or statement separator.
        /// </summary>
        public static bool SqlCheck(this string str)
        {
            return string.IsNullOrEmpty(str) || !_sqlKeywords.IsMatch(str);
        }

        /// <summary>
        /// Drops the keywords and marks SqlCheck looks for, and doubles single quotes.
        /// </summary>
        public static string SqlFilter(this string str)
        {
            return string.IsNullOrEmpty(str) ? str : _sqlKeywords.Replace(str, "").Replace("'", "''");
        }
    }
}
