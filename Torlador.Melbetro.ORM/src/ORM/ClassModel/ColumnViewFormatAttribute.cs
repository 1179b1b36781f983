/*
 * Property attribute holding a display format template; it can be repeated and is inherited, and
 * subclasses may build the template themselves.
 */
using System;

namespace Torlador.Melbetro.ORM.ClassModel
{
    /// <summary>
    /// 前端这个字段的格式化字符模板
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ColumnViewFormatAttribute : Attribute
    {
        public string FormatString { get; set; } = "";

        /// <summary>
        /// Lets subclasses set FormatString themselves; until then it stays empty.
        /// </summary>
        protected ColumnViewFormatAttribute()
        {
        }

        public ColumnViewFormatAttribute(string formatString)
        {
            FormatString = formatString;
        }


    }
}
